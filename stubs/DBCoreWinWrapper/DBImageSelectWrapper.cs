// Stand-in for DBCoreWinWrapper.DBImageSelectWrapper (outside native database wrapper): working replacement, an image query that DBReactorWrapper evaluates with System.Data expressions.
using System.Collections.Generic;
using System.Text;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// One condition over the columns of an attribute table, in System.Data expression syntax,
    /// e.g. "Rating > 0 AND Trash = false".
    /// </summary>
    public class DBImageSelectClause
    {
        public string Condition { get; }

        /// <summary>
        /// True: joined to the clauses before it with AND; false: with OR.
        /// </summary>
        public bool IsAnd { get; }

        public DBImageSelectClause(ClauseAttributesEnum attributes, string condition, bool isAnd)
        {
            Condition = condition;
            IsAnd = isAnd;
        }
    }

    /// <summary>
    /// A select over all images joined with their attributes. Without clauses it selects every
    /// image.
    /// </summary>
    public class DBImageSelectWrapper
    {
        private readonly List<DBImageSelectClause> _clauses = new List<DBImageSelectClause>();

        public DBImageSelectClause GetClauseWithCondition(ClauseAttributesEnum attributes, string condition, bool isAnd)
        {
            return new DBImageSelectClause(attributes, condition, isAnd);
        }

        public void JoinUserAttribute(DBImageSelectClause clause)
        {
            _clauses.Add(clause);
        }

        /// <summary>
        /// The whole filter as one expression; empty when there are no clauses.
        /// </summary>
        public string GetFilterExpression()
        {
            var builder = new StringBuilder();
            foreach (var clause in _clauses)
            {
                if (builder.Length > 0)
                {
                    builder.Append(clause.IsAnd ? " AND " : " OR ");
                }

                builder.Append('(').Append(clause.Condition).Append(')');
            }

            return builder.ToString();
        }
    }
}
