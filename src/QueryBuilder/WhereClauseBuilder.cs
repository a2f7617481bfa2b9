/*
 * Builds a query string as Head, then an optional where clause, then Tail. Conditions are added as
 * raw text and joined with "and" each time the string is built. Build can be called again after
 * more AddCondition calls.
 */
using System.Collections;
namespace QueryBuilder {
	/// <summary>
	/// 动态查询语句构建类
	/// </summary>
	public class WhereClauseBuilder {
		public string Head;
		public string Tail;
		private System.Collections.ArrayList whereItems;
		/// <summary>
		/// 构造器
		/// </summary>
		public WhereClauseBuilder(string fromTable) {
			Head = fromTable;
			Tail = "";
			whereItems = new System.Collections.ArrayList();
			Build();
		}
		public WhereClauseBuilder(string fromTable, string selectItem) {
			Head = fromTable;
			Tail = selectItem;
			whereItems = new System.Collections.ArrayList();
			Build();
		}
		/// <summary>
		/// 将where条件添加到list当中去
		/// </summary>
		public void AddCondition(string item) {
			whereItems.Add(item);
		}
		/// <summary>
		/// 动态生成完成的where语句
		/// </summary>
		public string BuildWhereClause() {
			// With no conditions the clause is "", so Build gives Head, two spaces, then Tail.
			string whereItem = "";
			if (whereItems.Count > 0) {
				whereItem = "where " + whereItems[0];
				for (int i = 1; i < whereItems.Count; i++) {
					whereItem = whereItem + " and " + whereItems[i];
				}
			}
			return whereItem;
		}
		/// <summary>
		/// 生成我们需要的最后的语句
		/// </summary>
		public string Build() {
			// Head "select * from t" with conditions "a=1" and "b=2" and an empty Tail gives
			// "select * from t where a=1 and b=2 ".
			return Head + " " + BuildWhereClause() + " " + Tail;
		}
	}
}
