/*
 * Turns a compiler build log saved as .htm into an Excel workbook listing each warning, error and
 * note. Main opens the log named by the first argument, starts Excel through COM interop and
 * writes a header row. It then reads the log line by line, and every line with a ": warning:", ":
 * error:" or ": note:" tag gets a row with its file, line number, type and message. The row
 * counter i is shared by all three branches, so rows follow read order. At the end the workbook is
 * saved under a timestamped name in the current directory, Excel is closed and the COM objects are
 * released, while any exception is only printed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace build_logger
{
    internal class Program
    {
        /// <summary>
        /// Expects args[0] to be the log's base name without extension; with no argument the index
        /// throws inside the try and is only printed.
        /// </summary>
        static void Main(string[] args)
        {
            //Variable Declarations
            Microsoft.Office.Interop.Excel.Application xlApp = null;
            Microsoft.Office.Interop.Excel.Workbook xlWorkBook = null;
            Microsoft.Office.Interop.Excel.Workbooks xlWorkBooks = null;
            Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet = null;
            StreamReader objReader_htm = null;
            string line = "";
            // A line is tested against all three tag patterns independently, so a line holding two
            // tags yields two rows.
            Regex rx_exp_warning = new Regex(@": warning:", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex rx_exp_error = new Regex(@": error:", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex rx_exp_note = new Regex(@": note:", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // rx_line takes a parenthesised run of digits such as "(12)"; because * allows zero
            // digits, "()" also matches.
            Regex rx_line = new Regex(@"\([0-9]*\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex rx_file = new Regex(@".+.(?=\([0-9])", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex rx_info = new Regex(@"\: .*", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // i is the next worksheet row; row 1 holds the headers, so the first logged line lands
            // on row 2 and gets serial number i - 1 = 1.
            int i = 1;
            // line_exp, file and info live outside the loop, so when a pattern finds nothing on a
            // line, the value from the previous logged line is written again.
            string line_exp = "";
            string info = "";
            string file = "";

            Console.WriteLine("Starting build log analysis...");

            try
            {
                // The path is relative to the working directory, e.g. args[0] = "app" opens
                // ..\Objects\app.htm.
                objReader_htm = new StreamReader(@"..\Objects\" + args[0] + ".htm");

                // From here on the Excel objects obtained are COM references that the end of the
                // try releases so the Excel process can exit.
                xlApp = new Microsoft.Office.Interop.Excel.Application();
                xlWorkBooks = xlApp.Workbooks;
                xlWorkBook = xlWorkBooks.Add(Type.Missing);
                xlWorkSheet = xlWorkBook.Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                xlWorkSheet.Cells[i, 1] = "Sr. No";
                xlWorkSheet.Cells[i, 2] = "File";
                xlWorkSheet.Cells[i, 3] = "Line";
                xlWorkSheet.Cells[i, 4] = "Type";
                xlWorkSheet.Cells[i, 5] = "Information";
                xlWorkSheet.Cells[i, 6] = "Status";
                xlWorkSheet.Cells[i, 7] = "Remark";
                i++;
                // Center alignment is applied through the Style of the sheet's cells rather than
                // per written cell.
                xlWorkSheet.Cells.Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                // DefaultFilePath is reused below as the output folder for SaveAs.
                xlApp.DefaultFilePath = Environment.CurrentDirectory; //Default save directory

                while ((line = objReader_htm.ReadLine()) != null)
                {
                    MatchCollection rx_match_warning = rx_exp_warning.Matches(line);
                    MatchCollection rx_match_error = rx_exp_error.Matches(line);
                    MatchCollection rx_match_note = rx_exp_note.Matches(line);

                    if (rx_match_warning.Count > 0)
                    {
                        // Each Matches call runs over the whole line and the foreach loops keep
                        // only the last match, so for "a.c(3): warning: b(7)" the line number
                        // taken is 7.
                        MatchCollection rx_line_m = rx_line.Matches(line);
                        // Only the text before the first ": " is searched for the file, so a drive
                        // letter's colon is kept. The lookahead in rx_file stops just before
                        // "(digit", so "src\a.c(12): warning: x" gives "src\a.c".
                        MatchCollection rx_file_m = rx_file.Matches(line.Split(new[] { ": " }, StringSplitOptions.None)[0]);
                        MatchCollection rx_info_m = rx_info.Matches(line);

                        foreach (Match match_line in rx_line_m)
                        {
                            // Drops the "(" and turns ")" into a space, so "(12)" becomes "12 "
                            // with a trailing space.
                            line_exp = match_line.Value.ToString().Remove(0, 1).Replace(')', ' ');
                        }
                        foreach (Match match_file in rx_file_m)
                        {
                            file = match_file.Value;
                        }
                        foreach (Match match_info in rx_info_m)
                        {
                            // rx_info takes everything from the first ": " to the end. For
                            // "a.c(12): warning: x" that is ": warning: x", and removing the tag,
                            // in any case, leaves " x".
                            info = rx_exp_warning.Replace(match_info.Value, "");
                        }

                        // Serial numbers count logged rows, not log lines, since i only advances
                        // when a row is written.
                        xlWorkSheet.Cells[i, 1] = (i - 1).ToString();
                        xlWorkSheet.Cells[i, 2] = file;
                        xlWorkSheet.Cells[i, 3] = line_exp;
                        xlWorkSheet.Cells[i, 4] = "Warning";
                        xlWorkSheet.Cells[i, 5] = info;
                        xlWorkSheet.Cells[i, 6] = "Unresolved";
                        xlWorkSheet.Cells[i, 7] = "N/A";
                        i++;
                    }

                    // Same extraction as the warning branch; only the tag removed from the message
                    // and the Type column differ.
                    if (rx_match_error.Count > 0)
                    {
                        MatchCollection rx_line_m = rx_line.Matches(line);
                        MatchCollection rx_file_m = rx_file.Matches(line.Split(new[] { ": " }, StringSplitOptions.None)[0]);
                        MatchCollection rx_info_m = rx_info.Matches(line);

                        foreach (Match match_line in rx_line_m)
                        {
                            line_exp = match_line.Value.ToString().Remove(0, 1).Replace(')', ' ');
                        }
                        foreach (Match match_file in rx_file_m)
                        {
                            file = match_file.Value;
                        }
                        foreach (Match match_info in rx_info_m)
                        {
                            info = rx_exp_error.Replace(match_info.Value, "");
                        }

                        xlWorkSheet.Cells[i, 1] = (i - 1).ToString();
                        xlWorkSheet.Cells[i, 2] = file;
                        xlWorkSheet.Cells[i, 3] = line_exp;
                        xlWorkSheet.Cells[i, 4] = "Error";
                        xlWorkSheet.Cells[i, 5] = info;
                        xlWorkSheet.Cells[i, 6] = "Unresolved";
                        xlWorkSheet.Cells[i, 7] = "N/A";
                        i++;
                    }

                    // Notes follow the same steps, stripping ": note:" from the message.
                    if (rx_match_note.Count > 0)
                    {
                        MatchCollection rx_line_m = rx_line.Matches(line);
                        MatchCollection rx_file_m = rx_file.Matches(line.Split(new[] { ": " }, StringSplitOptions.None)[0]);
                        MatchCollection rx_info_m = rx_info.Matches(line);

                        foreach (Match match_line in rx_line_m)
                        {
                            line_exp = match_line.Value.ToString().Remove(0, 1).Replace(')', ' ');
                        }
                        foreach (Match match_file in rx_file_m)
                        {
                            file = match_file.Value;
                        }
                        foreach (Match match_info in rx_info_m)
                        {
                            info = rx_exp_note.Replace(match_info.Value, "");
                        }

                        xlWorkSheet.Cells[i, 1] = (i - 1).ToString();
                        xlWorkSheet.Cells[i, 2] = file;
                        xlWorkSheet.Cells[i, 3] = line_exp;
                        xlWorkSheet.Cells[i, 4] = "Note";
                        xlWorkSheet.Cells[i, 5] = info;
                        xlWorkSheet.Cells[i, 6] = "Unresolved";
                        xlWorkSheet.Cells[i, 7] = "N/A";
                        i++;
                    }
                }
                // Reading finishes before saving, so the sheet holds every matched line when
                // SaveAs runs.
                objReader_htm.Close();

                //Generate dynamic file name using timestamps
                DateTime dt = DateTime.Now;
                // The name carries the time down to the second, so two runs within the same second
                // produce the same path.
                xlWorkBook.SaveAs(xlApp.DefaultFilePath + "\\build_info_" + dt.ToString("dd_MM_yyyy_HH_mm_ss") + ".xlsx", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                // The workbook, then the Workbooks collection, then the application are closed
                // before the COM references are released.
                xlWorkBooks.Close();
                xlApp.Quit();
                Console.WriteLine("Build log analysis complete...");

                // FinalReleaseComObject drops each wrapper's reference count to zero so Excel no
                // longer holds these objects.
                if (System.Runtime.InteropServices.Marshal.IsComObject(xlApp))
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkSheet);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkBook);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);
                }

                // Collecting and waiting for finalizers cleans up wrappers created implicitly,
                // such as those from Cells and Sheets accesses.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception e)
            {
                // Any failure, from a missing argument or file to an Excel error, ends the run
                // with just the exception text on the console.
                Console.WriteLine(e.ToString());
            }

        }
    }
}
