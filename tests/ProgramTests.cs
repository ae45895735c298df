/*
 * Tests run the build_logger program in-process against a log file they write themselves, then
 * check its printed text and the .xlsx it saves. Run makes a fresh folder pair, points the working
 * folder and Console.Out at them, invokes the program's entry point, and restores both afterwards.
 * One test checks the rows for a log with a warning, an error and a note; the other checks that a
 * missing argument or a missing log prints the exception and saves no workbook.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;
using Xunit;

namespace build_logger.Tests
{
    public class ProgramTests
    {
        // Runs the program as `build_logger ARGS` from a new working folder whose sibling Objects/
        // holds demo.htm; returns what it printed, and the working folder.
        private static string Run(string log, out string work, params string[] args)
        {
            // A random folder name gives every run an empty work folder, so GetFiles only sees
            // files from that run.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            work = Path.Combine(root, "work");
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(Path.Combine(root, "Objects"));
            File.WriteAllText(Path.Combine(root, "Objects", "demo.htm"), log);

            string folder = Environment.CurrentDirectory;
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Environment.CurrentDirectory = work;
            Console.SetOut(printed);
            try
            {
                // The argument array is wrapped in an object array because Main takes a single
                // string[] parameter; Run does not catch exceptions, so the second test passes
                // only if the program catches and prints them itself.
                Assembly.Load("build_logger").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // The restore sits in finally so that a throwing run does not leave later tests
                // with a redirected console or a changed folder.
                Console.SetOut(console);
                Environment.CurrentDirectory = folder;
            }
            return printed.ToString();
        }

        [Fact]
        public void SavesOneRowPerWarningErrorAndNoteOnTheAddedSheet()
        {
            string printed = Run("<pre>\nsrc\\main.c(12): warning: unused variable 'x'\nLinking...\nOutput: in: bin\n"
                + "C:\\src\\util.c(40): error: expected ';'\nsrc\\util.h(7): note: declared here\n</pre>\n",
                out string work, "demo");

            Assert.Equal("Starting build log analysis..." + Environment.NewLine
                + "Build log analysis complete..." + Environment.NewLine, printed);

            string saved = Assert.Single(Directory.GetFiles(work, "*.xlsx"));
            Assert.Matches(@"build_info_\d\d_\d\d_\d{4}_\d\d_\d\d_\d\d\.xlsx$", saved);
            using (XLWorkbook book = new XLWorkbook(saved))
            {
                // The added sheet comes first and the default sheet second.
                Assert.Equal(new[] { "Sheet2", "Sheet1" }, book.Worksheets.Select(sheet => sheet.Name));
                IXLWorksheet added = book.Worksheet("Sheet2");
                string[][] rows =
                {
                    new[] { "Sr. No", "File", "Line", "Type", "Information", "Status", "Remark" },
                    new[] { "1", "src\\main.c", "12", "Warning", " unused variable 'x'", "Unresolved", "N/A" },
                    new[] { "2", "C:\\src\\util.c", "40", "Error", " expected ';'", "Unresolved", "N/A" },
                    new[] { "3", "src\\util.h", "7", "Note", " declared here", "Unresolved", "N/A" },
                };
                for (int row = 0; row < rows.Length; row++)
                {
                    for (int column = 0; column < 7; column++)
                    {
                        Assert.Equal(rows[row][column], added.Cell(row + 1, column + 1).GetString());
                    }
                }
                // Four used rows means the header plus three entries, so the Linking and Output
                // lines and the pre tags add no rows.
                Assert.Equal(4, added.LastRowUsed().RowNumber());
                // Alignment is set on the whole sheet, so any one cell shows it.
                Assert.Equal(XLAlignmentHorizontalValues.Center, added.Cell(3, 5).Style.Alignment.Horizontal);
            }
        }

        [Fact]
        public void PrintsTheExceptionAndSavesNothingWithoutALog()
        {
            Assert.Contains("IndexOutOfRangeException", Run("", out string work));
            Assert.Empty(Directory.GetFiles(work, "*.xlsx"));

            // With an argument whose Objects/missing.htm does not exist, the file read fails
            // instead.
            Assert.Contains("FileNotFoundException", Run("", out work, "missing"));
            Assert.Empty(Directory.GetFiles(work, "*.xlsx"));
        }
    }
}
