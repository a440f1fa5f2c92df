/*
 * Tests for ApiResponse: success, read through the implicit bool and the comparisons with
 * ResponseStatus, follows the response's own status and not the HTTP code, and ParseContent yields
 * the type's default when the content cannot be read as that type.
 */
using System.Net;
using IxdeNor.Models;
using Xunit;

namespace IxdeNor.Tests
{
    public class ApiResponseTests
    {
        [Fact]
        public void OnlyOkCountsAsSuccessWhateverTheHttpCode()
        {
            // No status is given here, and the response still counts as success even with HTTP
            // 500.
            Assert.True(new ApiResponse<string>("\"x\"", HttpStatusCode.InternalServerError));
            Assert.False(new ApiResponse<string>("\"x\"", HttpStatusCode.OK, ResponseStatus.FATAL));
            var error = new ApiResponse<string>(null, HttpStatusCode.NotFound, ResponseStatus.ERROR);
            Assert.True(error == ResponseStatus.ERROR);
            Assert.True(error != ResponseStatus.OK);
            // A null response compares as not OK instead of throwing.
            Assert.True((ApiResponse<string>)null != ResponseStatus.OK);
        }

        [Fact]
        public void ParseContentGivesDefaultOnBadJson()
        {
            Assert.Equal(new[] { 1, 2 }, new ApiResponse<int[]>("[1,2]", HttpStatusCode.OK).ParseContent());
            Assert.Null(new ApiResponse<int[]>("{not json", HttpStatusCode.OK).ParseContent());
            // A JSON string where an int is expected gives 0, the int default, just as malformed
            // JSON gives null for the array.
            Assert.Equal(0, new ApiResponse<int>("\"abc\"", HttpStatusCode.OK).ParseContent());
        }
    }
}
