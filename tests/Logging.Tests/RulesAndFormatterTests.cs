/*
 * Checks the shared rule combinators and Formatter. A rule built as (Category "Comm" AND Severity
 * Error) OR Category "Audit" is tested against entries and through its ToString text. Formatter is
 * shown rendering null, byte arrays, enumerables, IFormattable objects with indentation, types
 * with a registered IObjectFormatter, and plain values. A second formatter for the same type must
 * be refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Common;
using Velledex.CCS.Common.Logging.Interfaces;
using Xunit;

namespace Logging.Tests
{
    public class RulesAndFormatterTests
    {
        /// <summary>
        /// The rule is stateless, so a single static instance serves every theory case.
        /// </summary>
        private static readonly ILoggingRule CommErrorsOrAudit =
            new OrRule(new AndRule(new CategoryRule("Comm"), new SeverityRule(TraceEventType.Error)), new CategoryRule("Audit"));

        [Theory]
        [InlineData("Comm", TraceEventType.Error, true)]
        [InlineData("Comm", TraceEventType.Warning, false)]
        [InlineData("comm", TraceEventType.Error, false)]
        [InlineData("Audit", TraceEventType.Verbose, true)]
        [InlineData("General", TraceEventType.Error, false)]
        public void CompoundRuleSelectsEntries(string category, TraceEventType severity, bool allowed)
        {
            // Every entry also carries "General", so a match comes from the category under test.
            // The lower-case "comm" case fails, so this CategoryRule compares with case.
            Assert.Equal(allowed, CommErrorsOrAudit.ShouldAllow(new LogEntry("m", new[] { "General", category }, severity)));
        }

        [Fact]
        public void CompoundRuleReadsAsItsParts()
        {
            // Each rule wraps its own text in parentheses, so the nesting of the And inside the Or
            // shows in the string.
            Assert.Equal("(((Category == 'Comm') AND (Severity == Error)) OR (Category == 'Audit'))", CommErrorsOrAudit.ToString());
        }

        [Fact]
        public void FormatterRendersBytesCollectionsFormattablesAndRegisteredTypes()
        {
            var formatter = new Formatter();
            formatter.AddFormatter(new UriFormatter());

            Assert.Equal("Null", formatter.Format(null, 0));
            // A byte array becomes "0x" followed by two upper-case hex digits per byte: 00, A1,
            // 7F.
            Assert.Equal("0x00A17F", formatter.Format(new byte[] { 0x00, 0xA1, 0x7F }, 0));
            // An enumerable gets the "IEnumerable - " prefix, and each item appears in braces
            // followed by a space. The nested byte array is rendered in hex as {0x01}.
            Assert.Equal("IEnumerable - {1} {0x01} ", formatter.Format(new List<object> { 1, new byte[] { 1 } }, 0));
            // An indentation count of 2 gives two tabs, produced by the object's own Format
            // through GetIndentation.
            Assert.Equal("\t\t[point 3,4]", formatter.Format(new Point(), 2));
            // The registered UriFormatter takes over for Uri instead of the default rendering.
            Assert.Equal("host=example.invalid", formatter.Format(new Uri("http://example.invalid/x"), 0));
            Assert.Equal("42", formatter.Format(42, 0));
            Assert.Equal("text", formatter.Format("text", 0));
        }

        [Fact]
        public void RegisteringASecondFormatterForATypeFails()
        {
            var formatter = new Formatter();
            formatter.AddFormatter(new UriFormatter());
            // Only one formatter per type is allowed; registering another for Uri throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => formatter.AddFormatter(new UriFormatter()));
        }

        private sealed class Point : Velledex.CCS.Common.Logging.Interfaces.IFormattable
        {
            public string Format(uint indentationCount, IFormatter formatter) =>
                formatter.GetIndentation(indentationCount) + "[point 3,4]";
        }

        private sealed class UriFormatter : IObjectFormatter
        {
            public Type TypeToFormat => typeof(Uri);

            public string Format(object objectToFormat, uint indentationCount, IFormatter formatter) =>
                "host=" + ((Uri)objectToFormat).Host;
        }
    }
}
