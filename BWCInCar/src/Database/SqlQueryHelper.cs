/*
 * Builds SQL column and parameter lists from a type's public property names by reflection, so
 * table columns, Dapper parameter names and model properties must all be spelled the same.
 */
namespace BWC.In.Car.Database
{
    public static class SqlQueryHelper
    {
        public static string GenerateUpdateClause<T>(string primaryKey)
        {
            var updateClause = typeof(T)
                .GetProperties()
                .Where(p => p.Name != primaryKey)
                .Select(p => $"{p.Name} = @{p.Name}");

            return string.Join(", ", updateClause);
        }

        public static string GenerateInsertClause<T>()
        {
            var properties = typeof(T).GetProperties();

            var insertClause = string.Join(", ", properties.Select(p => p.Name));
            var valuesClause = string.Join(", ", properties.Select(p => $"@{p.Name}"));

            return $"({insertClause}) VALUES ({valuesClause})";
        }
        public static string GenerateSelectClause<T>()
        {
            var properties = typeof(T).GetProperties();

            var selectClause = properties.Select(p => $"{p.Name}");

            return string.Join(", ", selectClause);
        }
    }
}
