/*
 * Checks three plant common helpers: turning an error code into an exception with a formatted
 * message and an HTTP status, validating a file URN, and removing or masking personal request
 * headers. Each test builds its own input and shares no state with the others.
 */
using System.Collections.Generic;
using System.Net;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.Common.Utils;
using Xunit;

namespace PlantCommonEntities.Tests
{
    public class PlantCommonTests
    {
        [Fact]
        public void ErrorCodeGivesItsMessageAndHttpStatus()
        {
            // The detail text is placed into the InvalidInput message, so "id:42" shows up between
            // the quotes at the next asserts, while the ProjectNotExists message does not include
            // its "p1" detail.
            var invalid = PlantException.Create(PlantErrorCode.InvalidInput, "id:42");
            var missing = PlantException.Create(PlantErrorCode.ProjectNotExists, "p1");

            Assert.Equal("Invalid input value «id:42».", invalid.Message);
            Assert.Equal(HttpStatusCode.BadRequest, invalid.MajorError);
            Assert.Equal("The specified project does not exist.", missing.Message);
            Assert.Equal(HttpStatusCode.NotFound, missing.MajorError);
        }

        [Theory]
        [InlineData("urn:adsk.objects:os.object:bucket/<script>")]
        [InlineData("not a urn")]
        public void UrnCheckRejectsMalformedOrUnsafeValues(string value)
        {
            // The well-formed URN is checked first, so the test also fails if valid input throws;
            // each bad value must then throw PlantException.
            Check.IsUrn("urn:adsk.objects:os.object:bucket/file.dwg", "fileUrn");
            Assert.Throws<PlantException>(() => Check.IsUrn(value, "fileUrn"));
        }

        [Fact]
        public void PersonalHeadersAreRemovedOrMasked()
        {
            var headers = new Dictionary<string, string>
            {
                { "Authorization", "Bearer secret" },
                { "x-user-id", "ABCDEFGHIJ" },
            };

            // The dictionary is changed in place: Authorization is removed and x-user-id keeps its
            // first and last three characters, so the ten letters "ABCDEFGHIJ" become
            // "ABC****HIJ".
            MaskInfo.MaskPersonalInfo(headers);

            Assert.False(headers.ContainsKey("Authorization"));
            Assert.Equal("ABC****HIJ", headers["x-user-id"]);
        }
    }
}
