/*
 * Stores camera settings, a single application-settings row and each camera's recording-group
 * links in SQLite, using hand-written SQL run through Dapper. Every method opens its own
 * connection from DapperContext and disposes it on exit, so the calls share no state beyond the
 * injected context and logger. Failures are logged and returned as an empty list, null or false.
 * The group update returns nothing, so its failures show only in the log. Only the group update
 * uses a transaction, so its delete and inserts either all apply or none do.
 */
using BWC.In.Car.Models;
using Dapper;
using System.Data;

namespace BWC.In.Car.Database
{
    public class StorageLocal : IStorageLocal
    {
        private readonly DapperContext dapperContext;
        private readonly ILogger<StorageLocal> logger;

        public StorageLocal(DapperContext dapperContext, ILogger<StorageLocal> logger)
        {
            this.dapperContext = dapperContext;
            this.logger = logger;
        }

        /// <summary>
        /// Only the six listed columns are mapped onto CameraModel; any other properties keep their
        /// default values.
        /// </summary>
        public List<CameraModel> LoadCameraList()
        {
            try
            {
                var sql = @"SELECT CameraId, CameraName, Address, MacAddress, Model, RecordVideo  FROM CameraSetting";

                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    return connection.Query<CameraModel>(sql).ToList() ?? [];
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to load camera list from DB");
                return [];
            }
        }

        public bool AddCameraSetting( CameraModel camera)
        {
            try
            {
                string sql = @"INSERT INTO CameraSetting
				(
					CameraId,
					CameraName,
					Address,
					MacAddress,
					Model,
					RecordVideo
				) VALUES (
					@CameraId,
					@CameraName,
					@Address,
					@MacAddress,
					@Model,
					@RecordVideo
				);";
                DynamicParameters parameters = new DynamicParameters();

                // If camera is null, this line throws before the null-conditional lines below run,
                // and the catch returns false.
                parameters.Add("CameraId", camera.CameraId, DbType.String);
                // Missing text fields are stored as empty strings, not NULL.
                parameters.Add("CameraName", camera?.CameraName ?? string.Empty, DbType.String);
                parameters.Add("Address", camera?.Address ?? string.Empty, DbType.String);
                parameters.Add("MacAddress", camera?.MacAddress ?? string.Empty, DbType.String);
                parameters.Add("Model", camera?.Model ?? string.Empty, DbType.String);
                parameters.Add("RecordVideo", camera.RecordVideo, DbType.Boolean);

                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    return connection.Execute(sql, parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to add camera to DB");
                return false;
            }
        }
        /// <summary>
        /// Matches on CameraId alone. Returns false when no row has that id or when the delete
        /// fails.
        /// </summary>
        public bool DeleteCameraSetting(CameraModel camera)
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    string sql = @"DELETE FROM CameraSetting WHERE CameraId = @CameraId;";
                    DynamicParameters parameters = new DynamicParameters();

                    parameters.Add("CameraId", camera.CameraId, DbType.String);

                    return connection.Execute(sql, parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to delete camera from DB");
                return false;
            }
        }

        /// <summary>
        /// Only RecordVideo, CameraName and Address are rewritten, so MacAddress and Model keep
        /// their stored values. Returns false when no row has the given CameraId.
        /// </summary>
        public bool UpdateCamera(CameraModel camera)
        {
			try
			{
				string sql = @"UPDATE CameraSetting
									SET
										RecordVideo=@RecordVideo,
										CameraName=@CameraName,
										Address=@Address
									WHERE CameraId = @CameraId";

				DynamicParameters parameters = new DynamicParameters();

				parameters.Add("RecordVideo", camera.RecordVideo, DbType.Boolean);
				parameters.Add("CameraName", camera.CameraName, DbType.String);
				parameters.Add("Address", camera.Address, DbType.String);
				parameters.Add("CameraId", camera.CameraId, DbType.String);
				using (IDbConnection connection = dapperContext.CreateConnection())
				{
					return connection.Execute(sql, parameters) > 0;
				}
			}
			catch (Exception ex)
			{
				logger.LogError(ex, $"Failed to update camera model on camera: {camera.CameraName} id: {camera.CameraId}");
				return false;
			}
		}

        public bool SaveAppSetting(AppSettingModel appSetting)
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    // Clearing the table first leaves only the row inserted below, so
                    // LoadAppSetting's first-row read returns the latest save.
                    string deleteExisting = @"DELETE FROM appSetting;";
                    connection.Execute(deleteExisting);

                    string insert = @"INSERT INTO appSetting
				(
					MachineId,
					SystemUUID,
				 	IsBadTimeFlagOn
				) VALUES (
					@MachineId,
					@SystemUUID,
					@IsBadTimeFlagOn
				);";
                    DynamicParameters parameters = new DynamicParameters();

                    parameters.Add("MachineId", appSetting.machineId, DbType.String);
                    parameters.Add("SystemUUID", appSetting.systemUUID, DbType.String);
                    parameters.Add("IsBadTimeFlagOn", appSetting.isBadTimeFlagOn, DbType.Boolean);

                    return connection.Execute(insert, parameters) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Failed to update appsetting in DB.");
                return false;
            }
        }

        /// <summary>
        /// Returns null both when the table is empty and when the query fails, so callers need a
        /// null check.
        /// </summary>
        public AppSettingModel LoadAppSetting()
        {
            try
            {
                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    string sql = "SELECT MachineId, SystemUUID, IsBadTimeFlagOn FROM AppSetting";

                    var appSetting = connection.Query<AppSettingModel>(sql);

                    if (!appSetting.Any())
                    {
                        logger.LogInformation("AppSetting table in DB is empty");

                        return null;
                    }

                    // If more than one row is present, the first row returned by the query is
                    // used.
                    return appSetting.First()!;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to load Appsettings from DB");
                return null;
            }
        }



		/// <summary>
		/// Returns the group ids linked to the camera. An unknown camera and a failed query both
		/// give an empty list.
		/// </summary>
		public List<string> LoadCameraGroups(string cameraId)
		{
			try
			{
				string sql = @"SELECT GroupID FROM CameraGroup WHERE CameraId = @CameraId;";

				DynamicParameters parameters = new DynamicParameters();

				parameters.Add("CameraId", cameraId, DbType.String);

                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    var groupIds = connection.Query<string>(sql, parameters)?.ToList();

                    return groupIds ?? [];
                }
			}
			catch (Exception ex)
			{
				logger.LogError(ex, $"Failed to load camera groups for camera: {cameraId}");

				return [];
			}
		}

		/// <summary>
		/// Replaces the camera's whole group set: all existing links are deleted, then one row is
		/// inserted per entry in recordingGroups. An empty list leaves the camera with no groups,
		/// and each entry, duplicates included, is sent as its own insert.
		/// </summary>
		public void UpdateRecordVideoGroups(string cameraId, List<string> recordingGroups)
		{
			try
			{
                string deleteSql = @"DELETE FROM CameraGroup WHERE CameraId = @CameraId;";

                DynamicParameters deleteParameters = new DynamicParameters();

                deleteParameters.Add("CameraId", cameraId, DbType.String);

                using (IDbConnection connection = dapperContext.CreateConnection())
                {
                    // The connection is opened here because BeginTransaction needs an open
                    // connection; the plain Execute calls elsewhere are opened by Dapper on
                    // demand.
                    connection.Open();
                    using (IDbTransaction transaction = connection.BeginTransaction())
                    {
                        // The delete and every insert take the transaction argument, so all of
                        // them run inside it.
                        connection.Execute(deleteSql, deleteParameters, transaction);

                        // A null recordingGroups throws here after the delete; the rollback then
                        // brings back the old rows.
                        foreach (var recordingGroup in recordingGroups)
                        {
                            var insertSql = @"INSERT INTO CameraGroup
						(
							CameraId,
							GroupId
						) VALUES (
							@CameraId,
							@GroupId
						);";

                            DynamicParameters parameters = new DynamicParameters();

                            parameters.Add("CameraId", cameraId, DbType.String);
                            parameters.Add("GroupId", recordingGroup, DbType.String);

                            connection.Execute(insertSql, parameters, transaction);
                        }
                        // If any insert throws, Commit is skipped. Disposing the uncommitted
                        // transaction then rolls back the delete too, so the previous groups stay.
                        transaction.Commit();
                    }
                }
            }
			catch (Exception ex)
			{
				// The error is only logged and the method returns normally, so callers aren't told
				// that the update failed.
				logger.LogError(ex, $"Failed to update recording group for camera: {cameraId}");
			}
		}
	}
}
