// Stands in for SQLite4Unity3d's TableQuery<T>: Where and Count run as SQL through sqlite-net, Select projects the rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SQLite4Unity3d
{
	public class TableQuery<T> : IEnumerable<T>
	{
		readonly SQLite.TableQuery<T> query;
		readonly IEnumerable<T> rows;

		internal TableQuery(SQLite.TableQuery<T> query)
		{
			this.query = query;
			this.rows = query;
		}

		TableQuery(IEnumerable<T> rows)
		{
			this.rows = rows;
		}

		public TableQuery<T> Where(Expression<Func<T, bool>> predExpr)
		{
			if (query != null)
			{
				return new TableQuery<T>(query.Where(predExpr));
			}
			return new TableQuery<T>(rows.Where(predExpr.Compile()));
		}

		// Evaluated when enumerated, so it reads the table as it is then.
		public TableQuery<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
		{
			return new TableQuery<TResult>(Enumerable.Select(rows, selector.Compile()));
		}

		public int Count()
		{
			return query != null ? query.Count() : Enumerable.Count(rows);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return rows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
