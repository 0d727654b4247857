/*
 * Reads and writes GPIO action rows in the Action table through Dapper, opening a new SQLite
 * connection from DapperContext for each call and disposing it when the call ends. The list query,
 * the insert and the update take their column lists from SqlQueryHelper, which builds them from
 * the public properties of GPIOActionModel. Because of that, each hand-built parameter list below
 * must supply one value for every property name. Read and write failures are logged and returned
 * as an empty list, null or false instead of being thrown. Only the delete lets exceptions reach
 * the caller.
 */
using BWC.In.Car.Models;
using Dapper;
using System.Data;

namespace BWC.In.Car.Database
{
    public class ActionRepository : IActionRepository
	{
		private readonly DapperContext dapperContext;
		private readonly ILogger<ActionRepository> logger;

		public ActionRepository(DapperContext dapperContext, ILogger<ActionRepository> logger)
		{
			this.dapperContext = dapperContext;
			this.logger = logger;
		}

		/// <summary>
		/// Each column named in the generated select list maps onto the GPIOActionModel property of
		/// the same name. An empty table gives an empty list, the same result as a failed query, so
		/// callers can't tell the two apart.
		/// </summary>
		public List<GPIOActionModel> GetAllActions()
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    var selectClause = SqlQueryHelper.GenerateSelectClause<GPIOActionModel>();
                    var sql = $"SELECT {selectClause} FROM Action";
                    return connection.Query<GPIOActionModel>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to load GPIO actions from DB");
                return [];
            }
        }

        /// <summary>
        /// Returns the single row whose ActionId matches, or null when none does or the query
        /// fails. QuerySingleOrDefault throws if more than one row matches, and the catch turns
        /// that into null as well.
        /// </summary>
        public GPIOActionModel? GetActionByActionId(string actionId)
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    string sql = $"SELECT * FROM Action where ActionId = @ActionId";

                    DynamicParameters dynamicParameters = new DynamicParameters();

                    dynamicParameters.Add("ActionId", actionId, DbType.String);

                    return connection.QuerySingleOrDefault<GPIOActionModel>(sql, dynamicParameters);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to get action with action id {actionId}");
                return null;
            }
        }

        public bool AddAction(GPIOActionModel action)
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    // The clause names every public property of GPIOActionModel, so each of those
                    // names needs a parameter added below. A property left without one makes the
                    // statement fail, and the method returns false.
                    var insertClause = SqlQueryHelper.GenerateInsertClause<GPIOActionModel>();
                    var sql = $"INSERT INTO Action {insertClause};";

                    var parameters = new DynamicParameters();
                    parameters.Add("ActionId", action.ActionId, DbType.String);
                    parameters.Add("GIPOPin", action.GIPOPin, DbType.String);
                    parameters.Add("ActionName", action.ActionName, DbType.String);
                    parameters.Add("ActionSystem", action.ActionSystem, DbType.Int64);
                    parameters.Add("DirectionTypes", action.DirectionTypes, DbType.String);
                    parameters.Add("ExecuteOnDeactivate", action.ExecuteOnDeactivate, DbType.Boolean);

                    // Execute returns the number of affected rows, so one successful insert gives
                    // 1 and the method returns true.
                    return connection.Execute(sql, parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to add GPIO action {action.ActionName} id: {action.ActionId} to DB");
                return false;
            }
        }

        public bool UpdateAction(GPIOActionModel action)
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    // The key column is left out of the SET list and used only in the WHERE
                    // clause. For example, with properties ActionId and ActionName the clause is
                    // "ActionName = @ActionName".
                    var updateClause = SqlQueryHelper.GenerateUpdateClause<GPIOActionModel>("ActionId");
                    var sql = $"UPDATE Action SET {updateClause} WHERE ActionId = @ActionId;";

                    var parameters = new DynamicParameters();
                    parameters.Add("ActionId", action.ActionId, DbType.String);
                    parameters.Add("GIPOPin", action.GIPOPin, DbType.String);
                    parameters.Add("ActionName", action.ActionName, DbType.String);
                    parameters.Add("ActionSystem", action.ActionSystem, DbType.Int64);
                    parameters.Add("DirectionTypes", action.DirectionTypes, DbType.String);
                    parameters.Add("ExecuteOnDeactivate", action.ExecuteOnDeactivate, DbType.Boolean);

                    // No row is affected when the ActionId isn't stored, so the method returns
                    // false rather than inserting.
                    return connection.Execute(sql, parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to update GPIO action {action.ActionName} id: {action.ActionId} to DB");
                return false;
            }
        }

        /// <summary>
        /// There is no try/catch here, so a connection or SQL error propagates to the caller.
        /// Deleting an id that isn't stored returns false.
        /// </summary>
        public bool DeleteAction(string actionId)
        {
            using (IDbConnection connection = dapperContext.CreateConnection())
            {
                string sql = @"DELETE FROM Action WHERE ActionId = @ActionId;";
                DynamicParameters parameters = new DynamicParameters();

                parameters.Add("ActionId", actionId, DbType.String);

                return connection.Execute(sql, parameters) > 0;
            }
        }
    }
}
