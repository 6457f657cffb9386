/*
 * Pins the exact query strings QueryStringFactory.Generate builds from a Criteria and from a plain
 * dictionary. This covers the order of the parts, operator codes and type suffixes, escaping, and
 * how null and empty values are written.
 */
using System;
using System.Collections.Generic;
using Belvinia;
using Xunit;

namespace Game.Tests.Sdk
{
	public class QueryStringFactoryTests
	{
		[Fact]
		public void Parts_come_in_fixed_order_and_path_fields_are_left_out()
		{
			var criteria = new Criteria();
			criteria.Filters["application_id"] = Criteria.Filter.FromValue("app");
			criteria.Filters["level"] = new Criteria.Filter { Value = 5, Operator = Criteria.Filter.Operators.greater_equals, PropertyCastType = typeof(int) };
			criteria.Searches["name"] = "red star";
			criteria.Joins["profile"] = new[] { "name", "level" };
			criteria.Limit = 10;
			criteria.Offset = 20;
			criteria.OrderBy = new Criteria.Ord { Field = "score", Order = Criteria.Ord.SortOrders.desc, PropertyCastType = typeof(int) };

			// application_id is passed as a path field, so it is left out of the query even though
			// it is set in Filters.
			string query = new QueryStringFactory().Generate(criteria, new[] { "application_id" });

			// Parts follow the order filters, searches, joins, limit, offset, order. The space is
			// escaped as %20, and the join's fields are joined with commas.
			Assert.Equal("filter.level.ge.Integer=5&search.name=red%20star&join.profile=name,level&limit=10&offset=20&order.score.Integer=desc", query);
		}

		[Fact]
		public void Filter_values_are_written_by_their_type()
		{
			var criteria = new Criteria();
			criteria.Filters["gone"] = Criteria.Filter.FromValue(null);
			criteria.Filters["empty"] = Criteria.Filter.FromValue("");
			criteria.Filters["active"] = Criteria.Filter.FromValue(true);
			criteria.Filters["created"] = new Criteria.Filter { Value = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), Operator = Criteria.Filter.Operators.lesser, PropertyCastType = typeof(DateTime) };
			criteria.Filters["id"] = new Criteria.Filter { Value = new List<string> { "a", "b" }, Operator = Criteria.Filter.Operators.not_equals };

			string query = new QueryStringFactory().Generate(criteria);

			// A null value is written as None and an empty string drops its filter. A bool is
			// lower case, a UTC DateTime uses the round-trip format with a DateTime suffix, and a
			// list becomes comma-separated values.
			Assert.Equal("filter.gone=None&filter.active=true&filter.created.l.DateTime=2024-01-02T03:04:05.0000000Z&filter.id.ne=a,b", query);
		}

		[Fact]
		public void Dictionary_query_drops_empty_values_and_keeps_null_as_None()
		{
			var query = new Dictionary<string, object> { { "inventory_name", "main bag" }, { "element_id", "" }, { "ord", 3 }, { "owner", null } };

			// The empty element_id is dropped, while the null owner is kept as None, matching the
			// Criteria rules.
			Assert.Equal("inventory_name=main%20bag&ord=3&owner=None", new QueryStringFactory().Generate(query));
		}
	}
}
