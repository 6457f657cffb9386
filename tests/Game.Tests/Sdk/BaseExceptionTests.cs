using System;
using Belvinia;
using Xunit;

namespace Game.Tests.Sdk
{
	public class BaseExceptionTests
	{
		[Theory]
		// The type string decides, whatever the status says.
		[InlineData("{\"type\":\"/busy-error\",\"title\":\"t\",\"status\":400}", 400u, typeof(ServerIsBusyException), 503u)]
		// An unknown type falls back on the status.
		[InlineData("{\"type\":\"/other\",\"title\":\"t\",\"status\":404}", 404u, typeof(UndefinedObjectException), 404u)]
		// Neither known: a plain BaseException keeping the server's status.
		[InlineData("{\"type\":\"/conflict\",\"title\":\"t\",\"status\":409}", 409u, typeof(BaseException), 409u)]
		// A body that is not an error object: internal error with the real HTTP status, so a 503 is not retried as busy.
		[InlineData("Service Unavailable", 503u, typeof(InternalServerError), 503u)]
		public void Error_body_maps_to_exception_type(string body, uint httpStatus, Type expected, uint expectedStatus)
		{
			BaseException error = BaseException.FromResponse(body, httpStatus);

			Assert.IsType(expected, error);
			Assert.Equal(expectedStatus, error.Status);
		}

		[Fact]
		public void Error_body_fields_are_kept()
		{
			var error = BaseException.FromResponse("{\"type\":\"/undefined-object\",\"title\":\"No such profile\",\"status\":404,\"details\":\"application_id unknown\"}", 404);

			var undefined = Assert.IsType<UndefinedObjectException>(error);
			Assert.Equal("/undefined-object", undefined.Type);
			Assert.Equal("No such profile", undefined.Title);
			Assert.Equal("application_id unknown", undefined.Details);
		}
	}
}
