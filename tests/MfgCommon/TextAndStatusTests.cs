/*
 * Checks the text helpers by their results: MultilineBuilder splits text into lines and joins them
 * back, and ProcessingStatus collects warnings and errors, keeps the worst state, and turns it
 * into a report, a colour and a localised label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RaldeRio.MfgCommon;
using Xunit;

namespace Tests.MfgCommon
{
    public class TextAndStatusTests
    {
        [Fact]
        public void ParseToLines_SplitsBreaksAndDividers_AndWraps()
        {
            // The \n\r pair counts as two breaks, which gives the empty line between b and c, and
            // the divider between c and d breaks as well.
            Assert.Equal(new[] { "a", "b", "", "c", "d" }, new MultilineBuilder("a\r\nb\n\rc¨°;^d").ParseToLines());
            // With a width of 12, "one two three," would be 14 characters, so the wrap falls at
            // the space before "three".
            Assert.Equal(new[] { "one two", "three, four" }, new MultilineBuilder("one two three, four", 12).ParseToLines());
            // Text without spaces is cut hard at the width: ten characters, then the rest.
            Assert.Equal(new[] { "abcdefghij", "klm" }, new MultilineBuilder("abcdefghijklm", 10).ParseToLines());
            // A custom divider list makes | a line break.
            Assert.Equal(new[] { "x", "y" }, new MultilineBuilder("x|y", 80, new[] { "|" }).ParseToLines());
            // Null input surfaces as a plain Exception whose message starts with a fixed prefix.
            var ex = Assert.Throws<Exception>(() => new MultilineBuilder(null).ParseToLines());
            Assert.StartsWith("chyba rozdělení na řádky: ", ex.Message);
        }

        [Fact]
        public void ParseToRow_JoinsAndTrims()
        {
            Assert.Equal("a" + Environment.NewLine + "b", new MultilineBuilder("a\nb").ParseToRow());
            // Only the first two lines are joined, and trimmed reports that a line was left out;
            // with a limit of 3 nothing is lost.
            Assert.Equal("a; b", new MultilineBuilder("a\nb\nc").ParseToRow("; ", 2, out bool trimmed));
            Assert.True(trimmed);
            Assert.Equal("a; b; c", new MultilineBuilder("a\nb\nc").ParseToRow("; ", 3, out trimmed));
            Assert.False(trimmed);
            // A limit of zero gives an empty string and counts as trimmed.
            Assert.Equal("", new MultilineBuilder("a").ParseToRow("; ", 0, out trimmed));
            Assert.True(trimmed);
        }

        [Fact]
        public void ProcessingStatus_KeepsTheWorstState_AndReports()
        {
            var status = new ProcessingStatus(ProcessingStatus.Language.en);
            Assert.Equal("header\r\n\t- Ok\r\n", status.GetReport("header"));
            // An empty status is Ok and gets the light green colour.
            Assert.Equal(Color.FromArgb(224, 255, 224), status.GetColor());

            // The Add methods return the status, so calls chain; the error raises the state to
            // Errors, and the later warning does not lower it.
            status.AddWarning("w1").AddError("e1").AddWarning("w2");
            Assert.Equal(ProcessingStatus.StatValues.Errors, status.Value);
            Assert.Equal(2, status.ValueAsInt);
            Assert.Equal(Color.FromArgb(255, 192, 192), status.GetColor());
            // The report lists warnings before errors, each in the order added, and each entry is
            // indented with a tab and a dash.
            Assert.Equal("h\r\nWarnings:\r\n\t- w1\r\n\t- w2\r\nErrors:\r\n\t- e1\r\n", status.GetReport("h"));

            status.Reset();
            // Adding to ListOfErrors directly skips AddError, so the state stays Ok after Reset.
            status.ListOfErrors.Add("direct");
            Assert.Equal(ProcessingStatus.StatValues.Ok, status.Value);
        }

        [Fact]
        public void ProcessingStatus_CzechTextsColoursAndJoining()
        {
            // The parameterless constructor uses the other language, whose labels are the ones
            // asserted here.
            var warn = new ProcessingStatus().AddWarning("w");
            Assert.Equal("Výhrady", warn.ValueAsString);
            Assert.Equal(Color.FromArgb(255, 255, 192), warn.GetColor());
            var bare = new ProcessingStatus();
            Assert.Equal("Ok", bare.ValueAsString);

            warn.SetColors(new Dictionary<ProcessingStatus.StatValues, Color> { { ProcessingStatus.StatValues.Warnings, Color.Blue } });
            Assert.Equal(Color.Blue, warn.GetColor());
            warn.SetColors(null);
            // Null is accepted, but a value outside the defined states throws
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => warn.SetColors(new Dictionary<ProcessingStatus.StatValues, Color> { { (ProcessingStatus.StatValues)7, Color.Red } }));

            var err = new ProcessingStatus().AddError("e");
            Assert.Equal("Chyby", err.ValueAsString);
            // ProcessStatusResult returns the worse of this status and its argument, which can be
            // given as a status or as a state.
            Assert.Equal(ProcessingStatus.StatValues.Errors, warn.ProcessStatusResult(err));
            Assert.Equal(ProcessingStatus.StatValues.Warnings, warn.ProcessStatusResult(ProcessingStatus.StatValues.Ok));
            Assert.Equal(ProcessingStatus.StatValues.Warnings, bare.ProcessStatusResult(warn));

            // With no warning texts left, the state is unchanged and the report shows only its
            // label.
            warn.ListOfWarnings.Clear();
            Assert.Equal("h\r\n\t- Výhrady\r\n", warn.GetReport("h"));
        }
    }
}
