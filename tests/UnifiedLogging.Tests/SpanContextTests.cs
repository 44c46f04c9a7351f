/*
 * Checks the span context registered by AddUnifiedLogging. A span pushed inside another joins the
 * parent's trace, and disposing a span makes its parent current again. SpanIdUtility rejects span
 * ids that don't match its format.
 */
using System;
using Autodesk.UnifiedLogging;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace UnifiedLogging.Tests
{
    public class SpanContextTests
    {
        [Fact]
        public void ChildSpanJoinsItsParentsTraceAndDisposingItReturnsToTheParent()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddUnifiedLogging();
            var context = services.BuildServiceProvider().GetRequiredService<ISpanContext>();

            using (var parent = context.Push())
            {
                var child = context.Push();
                // The child shares the parent's head span id and names the parent's span id as its
                // caller.
                Assert.Equal(parent.CtxHeadSpanId, child.CtxHeadSpanId);
                Assert.Equal(parent.SpanId, child.CtxCallerSpanId);
                SpanIdUtility.ValidateSpanIdFormat(parent.CtxHeadSpanId);
                SpanIdUtility.ValidateSpanIdFormat(child.SpanId);

                // Disposed by hand before the parent's using block ends, so CurrentSpan can be
                // checked in between.
                child.Dispose();
                Assert.Same(parent, context.CurrentSpan);
                Assert.True(child.SpanDuration >= 0);
            }

            // Once the parent is disposed too, no span is current.
            Assert.Null(context.CurrentSpan);
        }

        [Theory]
        [InlineData("ABCDEF01")]
        [InlineData("1-2")]
        [InlineData("9-5F000000-000000000000000000000000")]
        public void MalformedSpanIdsAreRejected(string spanId)
        {
            // Each of the three inline values must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => SpanIdUtility.ValidateSpanIdFormat(spanId));
        }
    }
}
