// Bản thay thế (stand-in) cho cơ sở dữ liệu SQL Server và trình cung cấp EF6 của nó, vốn không có ở đây:
// một trình cung cấp EF6 cho SQLite qua Mono.Data.Sqlite (có sẵn trong GAC của Mono), viết trên API công khai
// của EF6. Nó chỉ viết được SQL cho những truy vấn, lệnh thêm, sửa, xoá mà ứng dụng này sinh ra.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Quanlixe.Stubs
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        /// <summary>
        /// The token is fixed here whatever the connection. SQL Server's EF6 provider instead opens
        /// the connection and picks its token from the server version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "SQLite";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new SqliteProviderManifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateCommand();
            command.CommandText = new SqliteSqlWriter(command).Write(commandTree);
            foreach (var thamSo in commandTree.Parameters)
            {
                // EF tìm tham số theo tên không có '@'; Mono.Data.Sqlite vẫn gắn nó vào @tên trong câu lệnh
                var parameter = command.CreateParameter();
                parameter.ParameterName = thamSo.Key;
                command.Parameters.Add(parameter);
            }
            return CreateCommandDefinition(command);
        }
    }

    public class SqliteProviderManifest : DbXmlEnabledProviderManifest
    {
        public SqliteProviderManifest()
            : base(XmlReader.Create(typeof(SqliteProviderManifest).Assembly.GetManifestResourceStream("SqliteProviderManifest.xml")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            // Only default type usages are built here, so facets such as MaxLength or Precision
            // are lost. The SQL Server manifest carries those facets across.
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == kind));
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws here. The SQL Server manifest returns the store schema
            // definition and mapping that schema queries use.
            throw new NotSupportedException(informationType);
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }
    }

    /// <summary>
    /// Viết một cây lệnh của EF thành SQL của SQLite. Bảng và phép nối được gom vào một mệnh đề FROM,
    /// chỉ bọc thành truy vấn con khi cần (SQLite dừng khi lồng quá sâu).
    /// </summary>
    internal class SqliteSqlWriter
    {
        private class Select
        {
            public string From, Where, GroupBy, OrderBy, Limit, Offset;
            public object Row; // một cột (chuỗi SQL) hoặc một dòng: Dictionary tên → cột hoặc dòng con
            public bool Bare;  // chỉ một bảng hoặc một truy vấn con, chưa lọc hay chiếu
            public bool Paged => Limit != null || Offset != null;
        }

        private readonly DbCommand command;
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        private bool constantsAsParameters;
        private int aliases;

        public SqliteSqlWriter(DbCommand command)
        {
            this.command = command;
        }

        public string Write(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree query:
                    return ToSql(Relation(query.Query));
                case DbInsertCommandTree insert:
                    var clauses = Target(insert.Target, insert.SetClauses);
                    return "INSERT INTO " + Table(insert.Target.Expression) + " (" + string.Join(", ", clauses.Select(c => Scalar(c.Property)))
                        + ") VALUES (" + string.Join(", ", clauses.Select(c => Scalar(c.Value))) + ")";
                case DbUpdateCommandTree update:
                    return "UPDATE " + Table(update.Target.Expression) + " SET "
                        + string.Join(", ", Target(update.Target, update.SetClauses).Select(c => Scalar(c.Property) + " = " + Scalar(c.Value)))
                        + " WHERE " + Scalar(update.Predicate);
                case DbDeleteCommandTree delete:
                    Target(delete.Target, new DbModificationClause[0]);
                    return "DELETE FROM " + Table(delete.Target.Expression) + " WHERE " + Scalar(delete.Predicate);
            }
            throw new NotSupportedException(tree.CommandTreeKind.ToString());
        }

        private List<DbSetClause> Target(DbExpressionBinding target, IEnumerable<DbModificationClause> clauses)
        {
            constantsAsParameters = true;
            vars[target.VariableName] = Columns(((DbScanExpression)target.Expression).Target, "");
            return clauses.Cast<DbSetClause>().ToList();
        }

        private static string Table(DbExpression scan)
        {
            // Không kèm lược đồ (dbo) mà EF đặt cho bảng: SQLite không có lược đồ đó
            var set = ((DbScanExpression)scan).Target;
            return "\"" + (set.Table ?? set.Name) + "\"";
        }

        private static Dictionary<string, object> Columns(EntitySetBase set, string prefix)
        {
            return set.ElementType.Members.ToDictionary(m => m.Name, m => (object)(prefix + "\"" + m.Name + "\""));
        }

        private Select Relation(DbExpression e)
        {
            Select s;
            switch (e)
            {
                case DbScanExpression scan:
                    var alias = "t" + aliases++;
                    return new Select { From = Table(scan) + " AS " + alias, Row = Columns(scan.Target, alias + "."), Bare = true };
                case DbFilterExpression filter:
                    s = Open(filter.Input, x => x.Paged || x.GroupBy != null);
                    s.Where = s.Where == null ? Scalar(filter.Predicate) : s.Where + " AND " + Scalar(filter.Predicate);
                    break;
                case DbProjectExpression project:
                    s = Open(project.Input, x => false);
                    s.Row = Value(project.Projection);
                    break;
                case DbSortExpression sort:
                    s = Open(sort.Input, x => x.Paged);
                    s.OrderBy = OrderBy(sort.SortOrder);
                    break;
                case DbSkipExpression skip:
                    s = Open(skip.Input, x => x.Paged);
                    s.OrderBy = OrderBy(skip.SortOrder);
                    s.Offset = Scalar(skip.Count);
                    break;
                case DbLimitExpression limit:
                    s = Relation(limit.Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Limit = Scalar(limit.Limit);
                    break;
                // A full outer join fails this guard and reaches the default case. SQL Server's
                // provider writes FULL OUTER JOIN for it.
                case DbJoinExpression join when e.ExpressionKind != DbExpressionKind.FullOuterJoin:
                    s = Open(join.Left, x => x.Paged || x.GroupBy != null || x.OrderBy != null);
                    var right = Relation(join.Right.Expression);
                    if (!right.Bare) right = Wrap(right);
                    vars[join.Right.VariableName] = right.Row;
                    s.From += (e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " INNER JOIN ")
                        + right.From + " ON " + Scalar(join.JoinCondition);
                    s.Row = new Dictionary<string, object> { { join.Left.VariableName, s.Row }, { join.Right.VariableName, right.Row } };
                    break;
                case DbGroupByExpression group:
                    s = Relation(group.Input.Expression);
                    if (s.Paged || s.GroupBy != null) s = Wrap(s);
                    vars[group.Input.VariableName] = vars[group.Input.GroupVariableName] = s.Row;
                    var keys = group.Keys.Select(Scalar).ToList();
                    var values = keys.Concat(group.Aggregates.Select(Aggregate)).ToList();
                    var members = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Members;
                    s.Row = Enumerable.Range(0, members.Count).ToDictionary(i => members[i].Name, i => (object)values[i]);
                    s.GroupBy = string.Join(", ", keys);
                    s.OrderBy = null;
                    break;
                // Cross join, apply, distinct, set operations and other relational kinds throw
                // here. The SQL Server provider translates all of them.
                default:
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
            s.Bare = false;
            return s;
        }

        private Select Open(DbExpressionBinding input, Func<Select, bool> needsWrap)
        {
            var s = Relation(input.Expression);
            if (needsWrap(s)) s = Wrap(s);
            vars[input.VariableName] = s.Row;
            return s;
        }

        private Select Wrap(Select s)
        {
            var alias = "t" + aliases++;
            var column = 0;
            return new Select { From = "(" + ToSql(s) + ") AS " + alias, Row = Rename(s.Row, alias, ref column), Bare = true };
        }

        private static object Rename(object row, string alias, ref int column)
        {
            if (!(row is Dictionary<string, object> d)) return alias + ".c" + column++;
            var renamed = new Dictionary<string, object>();
            foreach (var cot in d) renamed[cot.Key] = Rename(cot.Value, alias, ref column);
            return renamed;
        }

        private static void Flatten(object row, List<string> columns)
        {
            if (row is Dictionary<string, object> d)
                foreach (var cot in d.Values) Flatten(cot, columns);
            else
                columns.Add((string)row);
        }

        private static string ToSql(Select s)
        {
            var columns = new List<string>();
            Flatten(s.Row, columns);
            var sql = "SELECT " + string.Join(", ", columns.Select((c, i) => c + " AS c" + i)) + " FROM " + s.From;
            if (s.Where != null) sql += " WHERE " + s.Where;
            if (!string.IsNullOrEmpty(s.GroupBy)) sql += " GROUP BY " + s.GroupBy;
            if (s.OrderBy != null) sql += " ORDER BY " + s.OrderBy;
            if (s.Paged) sql += " LIMIT " + (s.Limit ?? "-1") + (s.Offset == null ? "" : " OFFSET " + s.Offset);
            return sql;
        }

        private string OrderBy(IList<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Scalar(k.Expression) + (k.Ascending ? "" : " DESC")));
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = (DbFunctionAggregate)aggregate;
            var name = function.Function.Name;
            return (name == "BigCount" ? "COUNT" : name.ToUpperInvariant()) + "(" + (function.Distinct ? "DISTINCT " : "")
                + Scalar(aggregate.Arguments[0]) + ")";
        }

        private object Value(DbExpression e)
        {
            switch (e)
            {
                case DbVariableReferenceExpression variable:
                    return vars[variable.VariableName];
                case DbPropertyExpression property:
                    return ((Dictionary<string, object>)Value(property.Instance))[property.Property.Name];
                case DbNewInstanceExpression instance when instance.ResultType.EdmType is StructuralType type:
                    return Enumerable.Range(0, type.Members.Count).ToDictionary(i => type.Members[i].Name, i => Value(instance.Arguments[i]));
            }
            return Scalar(e);
        }

        private string Scalar(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                    return (string)Value(e);
                case DbExpressionKind.Constant:
                    return Constant(((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Not:
                    return "(NOT " + Scalar(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Scalar(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Scalar(like.Argument) + " LIKE " + Scalar(like.Pattern)
                        + (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Scalar(like.Escape)) + ")";
                case DbExpressionKind.Case:
                    var c = (DbCaseExpression)e;
                    return "CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Scalar(w) + " THEN " + Scalar(c.Then[i])))
                        + " ELSE " + Scalar(c.Else) + " END";
                case DbExpressionKind.Function:
                    var f = (DbFunctionExpression)e;
                    // Month and Year are the only functions translated; any other function, as
                    // well as arithmetic or casts, ends in NotSupportedException. The SQL Server
                    // provider maps the canonical functions to T-SQL.
                    if (f.Function.NamespaceName == "Edm" && (f.Function.Name == "Month" || f.Function.Name == "Year"))
                    {
                        return "CAST(strftime('" + (f.Function.Name == "Month" ? "%m" : "%Y") + "', " + Scalar(f.Arguments[0]) + ") AS INTEGER)";
                    }
                    break;
            }
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        private string Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Scalar(b.Left) + op + Scalar(b.Right) + ")";
        }

        private string Constant(object value)
        {
            if (constantsAsParameters)
            {
                // Giá trị trong lệnh thêm, sửa, xoá đi vào như tham số
                var parameter = command.CreateParameter();
                parameter.ParameterName = "p" + command.Parameters.Count;
                parameter.Value = value;
                command.Parameters.Add(parameter);
                return "@" + parameter.ParameterName;
            }
            switch (value)
            {
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "1" : "0";
                case double d: return "CAST(" + d.ToString("R", CultureInfo.InvariantCulture) + " AS REAL)";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
