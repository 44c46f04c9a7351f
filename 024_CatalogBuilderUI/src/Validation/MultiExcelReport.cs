/*
 * Renders a set of per-spreadsheet validation results into a WPF FlowDocument and writes a
 * matching plain-text log. Output is the entry point: it picks a headline from whether any report
 * has errors or warnings, then adds one section per report built by OuputExcelReport. That method
 * calls OutputIssueDetail for each issue and OutputSummaryDetail for the counts. Each builder
 * except OutputLogInfo appends the text it displays to the shared m_logInfo buffer, so the log
 * file can only be written once every section is built. Output then saves that buffer with
 * RecordLogFile and finishes with a section linking to the saved file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace CatalogBuilderUI.Validation
{
    public class MultiExcelReport
    {
        public List<ExcelReport> Reports { get; set; }
        /// <summary>
        /// Plain-text mirror of the rendered report, built up by the Output* helpers in display
        /// order and written out by RecordLogFile. Lines are separated with CRLF, and tabs show
        /// nesting depth.
        /// </summary>
        private string m_logInfo = string.Empty;

        public MultiExcelReport()
        {
            Reports = new List<ExcelReport>();
        }

        /// <summary>
        /// Appends the whole report to container and writes the log to logFilePath. The path is
        /// later turned into an absolute Uri, so a relative path makes OutputLogInfo throw after
        /// the log file has already been written.
        /// </summary>
        public void Output(FlowDocument container, string logFilePath)
        {
            // Reset so that calling Output a second time does not carry over text from the
            // previous run.
            m_logInfo = string.Empty;
            bool hasError = false;
            bool hasWarning = false;
            // Scanning stops at the first report with errors, because errors outrank warnings in
            // the headline. Warnings found in earlier reports no longer matter once hasError is
            // set.
            foreach (ExcelReport item in Reports)
            {
                if (item.Errors.Count > 0)
                {
                    hasError = true;
                    break;
                }
                if (item.Warnings.Count > 0)
                {
                    hasWarning = true;
                }
            }

            // The headline is bold red whatever the outcome, including the all-clear case.
            Paragraph data = new Paragraph();
            data.FontSize = 11;
            data.FontWeight = FontWeights.Bold;
            data.Foreground = Brushes.Red;
            data.Padding = new Thickness(15, 0, 15, 0);
            string resultInfo = string.Empty;
            // The precedence is any error, then any warning, then success. For example, one report
            // with only warnings and another with one error gives the "not possible" text.
            if(hasError)
            {
                resultInfo = Properties.Resources.IDS_VALIDATION_REPORT_BUILDING_NOT_POSSIBLE;
            }
            else if(hasWarning)
            {
                resultInfo = Properties.Resources.IDS_VALIDATION_REPORT_BUILDING_POSSIBLE;
            }
            else
            {
                resultInfo = Properties.Resources.IDS_VALIDATION_REPORT_BUILDING_OK;
            }
            data.Inlines.Add(new Run(resultInfo));
            container.Blocks.Add(data);
            // The headline opens the log, and each file block that follows starts with a blank
            // line.
            m_logInfo += resultInfo;

            foreach (ExcelReport item in Reports)
            {
                Section section = OuputExcelReport(item);
                section.Padding = new Thickness(8, 0, 8, 0);
                container.Blocks.Add(section);
            }

            // This must run after the per-report loop, because the loop is what fills m_logInfo.
            // OutputLogInfo adds nothing to the buffer, so the log-title section is not in the
            // file.
            RecordLogFile(logFilePath);
            Section logSection = OutputLogInfo(logFilePath);
            container.Blocks.Add(logSection);
        }

        /// <summary>
        /// Builds one file's block: an underlined file name, an error section, a warning section
        /// and a summary table, each indented by 6. The log text is appended in that same order.
        /// </summary>
        private Section OuputExcelReport(ExcelReport excelReportItem)
        {
            Section container = new Section();
            Paragraph data = new Paragraph();
            data.FontSize = 11;
            data.FontWeight = FontWeights.Bold;
            data.TextDecorations = TextDecorations.Underline;
            data.Inlines.Add(new Run(excelReportItem.FileName));
            // The two line breaks leave an empty line before each file name in the log.
            m_logInfo += "\r\n\r\n"+excelReportItem.FileName;

            Section errorSection = new Section();
            Paragraph errorTitle = new Paragraph();
            errorTitle.FontSize = 11;
            errorTitle.TextDecorations = TextDecorations.Underline;
            string errorName = Properties.Resources.IDS_VALIDATION_ERROR_TITLE;
            errorTitle.Inlines.Add(new Run(errorName));
            errorSection.Blocks.Add(errorTitle);
            m_logInfo += "\r\n" + errorName;

            // An issue whose RelatedFamiles list is empty is skipped, both on screen and in the
            // log. If every error is like that, the section shows only its title and not the "no
            // error" text.
            if (excelReportItem.Errors.Count > 0)
            {
                foreach (Issue issueItem in excelReportItem.Errors)
                {
                    if(issueItem.RelatedFamiles.Count > 0)
                    {
                        BlockUIContainer uIContainer = OutputIssueDetail(issueItem);
                        errorSection.Blocks.Add(uIContainer);
                    }
                }
            }
            else
            {
                // The "no error" message is used only when the Errors list itself is empty.
                Paragraph noErrorInfo = new Paragraph();
                
                string noError = Properties.Resources.IDS_VALIDATION_NO_ERROR;
                noErrorInfo.Inlines.Add(new Run(noError));
                errorSection.Blocks.Add(noErrorInfo);
                m_logInfo += "\r\n\t" + noError;
            }

            Section warningSection = new Section();
            Paragraph warningTitle = new Paragraph();
            warningTitle.FontSize = 11;
            warningTitle.TextDecorations = TextDecorations.Underline;
            string warningName = Properties.Resources.IDS_VALIDATION_WARNING_TITLE;
            warningTitle.Inlines.Add(new Run(warningName));
            warningSection.Blocks.Add(warningTitle);
            m_logInfo += "\r\n" + warningName;

            // The warning section follows the same rules as the errors above, including skipping
            // issues with no related families.
            if (excelReportItem.Warnings.Count > 0)
            {
                foreach (Issue issueItem in excelReportItem.Warnings)
                {
                    if(issueItem.RelatedFamiles.Count > 0)
                    {
                        BlockUIContainer uIContainer = OutputIssueDetail(issueItem);
                        warningSection.Blocks.Add(uIContainer);
                    }
                }
            }
            else
            {
                Paragraph noWarningInfo = new Paragraph();
                string noWarning = Properties.Resources.IDS_VALIDATION_NO_WARNNING;
                noWarningInfo.Inlines.Add(new Run(noWarning));
                warningSection.Blocks.Add(noWarningInfo);
                m_logInfo += "\r\n\t" + noWarning;
            }

            // The summary's log lines are appended here, after the warning lines, which matches
            // the order in which the blocks are added below.
            Section summarySection = OutputSummaryDetail(excelReportItem.ResultSummary);

            errorSection.Padding = new Thickness(6, 0, 6, 0);
            warningSection.Padding = new Thickness(6, 0, 6, 0);
            summarySection.Padding = new Thickness(6, 0, 6, 0);


            container.Blocks.Add(data);
            container.Blocks.Add(errorSection);
            container.Blocks.Add(warningSection);
            container.Blocks.Add(summarySection);

            return container;
        }

        /// <summary>
        /// Wraps one issue in a collapsed single-node TreeView hosted in a BlockUIContainer, so the
        /// user can expand it to see the related families. The log gets the issue text at one tab
        /// of indent and each family at two.
        /// </summary>
        private BlockUIContainer OutputIssueDetail(Issue issueItem)
        {
            TreeViewItem item = new TreeViewItem();
            // The on-screen header puts the issue's count in front of its text, but the log line
            // below records only issue.ToString().
            item.Header = issueItem.count.ToString() + " " + issueItem.ToString();
            item.IsExpanded = false;

            m_logInfo += "\r\n\t" + issueItem.ToString();

            foreach (string familyItem in issueItem.RelatedFamiles)
            {
                TreeViewItem subItem = new TreeViewItem();
                subItem.Header = familyItem;
                item.Items.Add(subItem);

                m_logInfo += "\r\n\t\t" + familyItem;
            }

            // The border is removed so the tree blends into the surrounding document text.
            TreeView treeView = new TreeView();
            treeView.BorderThickness = new Thickness(0);
            treeView.Items.Add(item);
            BlockUIContainer container = new BlockUIContainer
            {
                Child = treeView
            };

            return container;
        }

        /// <summary>
        /// Builds a two-column table of six counts, each followed by a label. Each label is chosen
        /// by whether the count is greater than 1, so 0 and 1 both take the second resource.
        /// </summary>
        private Section OutputSummaryDetail(Summary summary)
        {
            Section container = new Section();
            Paragraph data = new Paragraph();
            data.FontSize = 11;
            data.TextDecorations = TextDecorations.Underline;
            string summaryName = Properties.Resources.IDS_VALIDATION_SUMMARY_TITLE;
            data.Inlines.Add(new Run(summaryName));
            m_logInfo += "\r\n" + summaryName;


            Table table = new Table();
            TableColumn firstColumn = new TableColumn();
            // The number column has a fixed width of 50 pixels; the label column takes the
            // remaining width.
            firstColumn.Width = new GridLength(50, GridUnitType.Pixel);
            TableColumn secondColumn = new TableColumn();
            table.Columns.Add(firstColumn);
            table.Columns.Add(secondColumn);

            TableRowGroup tableRowGroup = new TableRowGroup();
            //error num
            TableRow errorRow = new TableRow();
            string errorSuffix = string.Empty;
            int errorNum = summary.ErrorNum;
            // For errors, the plural label reuses the section title resource. For example,
            // ErrorNum 3 logs "3", a tab and the error title, while ErrorNum 0 or 1 uses
            // IDS_VALIDATION_ERROR_NUM_SUFFIX.
            if(errorNum > 1)
            {
                errorSuffix = Properties.Resources.IDS_VALIDATION_ERROR_TITLE;
            }
            else
            {
                errorSuffix = Properties.Resources.IDS_VALIDATION_ERROR_NUM_SUFFIX;
            }
            TableCell errorNumData = new TableCell(new Paragraph(new Run(errorNum.ToString())));
            TableCell errorTypeData = new TableCell(new Paragraph(new Run(errorSuffix)));
            errorRow.Cells.Add(errorNumData);
            errorRow.Cells.Add(errorTypeData);
            m_logInfo += "\r\n\t" + errorNum.ToString() + "\t" + errorSuffix;

            TableRow warningRow = new TableRow();
            string warningSuffix = string.Empty;
            int warningNum = summary.WarningNum;
            // Warnings follow the same pattern, reusing the warning section title when the count
            // is greater than 1.
            if (warningNum > 1)
            {
                warningSuffix = Properties.Resources.IDS_VALIDATION_WARNING_TITLE;
            }
            else
            {
                warningSuffix = Properties.Resources.IDS_VALIDATION_WARNING_NUM_SUFFIX;
            }
            TableCell warningNumData = new TableCell(new Paragraph(new Run(warningNum.ToString())));
            TableCell warningTypeData = new TableCell(new Paragraph(new Run(warningSuffix)));
            warningRow.Cells.Add(warningNumData);
            warningRow.Cells.Add(warningTypeData);
            m_logInfo += "\r\n\t" + warningNum.ToString() + "\t" + warningSuffix;

            //family num
            TableRow familyNumRow = new TableRow();
            string familyNumSuffix = string.Empty;
            int familyNum = summary.FamilyNum;
            // For family, part and the two dependency counts, SUFFIX1 is used when the count is
            // greater than 1 and SUFFIX2 otherwise.
            if (familyNum > 1)
            {
                familyNumSuffix = Properties.Resources.IDS_VALIDATION_FAMILY_CNT_SUFFIX1;
            }
            else
            {
                familyNumSuffix = Properties.Resources.IDS_VALIDATION_FAMILY_CNT_SUFFIX2;
            }
            TableCell familyNumData = new TableCell(new Paragraph(new Run(familyNum.ToString())));
            TableCell familyNumInfoData = new TableCell(new Paragraph(new Run(familyNumSuffix)));
            familyNumRow.Cells.Add(familyNumData);
            familyNumRow.Cells.Add(familyNumInfoData);
            m_logInfo += "\r\n\t" + familyNum.ToString() + "\t" + familyNumSuffix;

            //part num
            TableRow partNumRow = new TableRow();
            string partNumSuffix = string.Empty;
            int partNum = summary.PartNum;
            if (partNum > 1)
            {
                partNumSuffix = Properties.Resources.IDS_VALIDATION_PART_CNT_SUFFIX1;
            }
            else
            {
                partNumSuffix = Properties.Resources.IDS_VALIDATION_PART_CNT_SUFFIX2;
            }
            TableCell partNumData = new TableCell(new Paragraph(new Run(partNum.ToString())));
            TableCell partNumInfoData = new TableCell(new Paragraph(new Run(partNumSuffix)));
            partNumRow.Cells.Add(partNumData);
            partNumRow.Cells.Add(partNumInfoData);
            m_logInfo += "\r\n\t" + partNum.ToString() + "\t" + partNumSuffix;

            //Block dependency num
            TableRow blockDependencyRow = new TableRow();
            string blockDependencySuffix = string.Empty;
            int blockDependencyNum = summary.BlockGraphicDependencyNum;
            if (blockDependencyNum > 1)
            {
                blockDependencySuffix = Properties.Resources.IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX1;
            }
            else
            {
                blockDependencySuffix = Properties.Resources.IDS_VALIDATION_BLOCK_DEPEND_CNT_SUFFIX2;
            }
            TableCell blockDependencyData = new TableCell(new Paragraph(new Run(blockDependencyNum.ToString())));
            TableCell blockDependencyInfoData = new TableCell(new Paragraph(new Run(blockDependencySuffix)));
            blockDependencyRow.Cells.Add(blockDependencyData);
            blockDependencyRow.Cells.Add(blockDependencyInfoData);
            m_logInfo += "\r\n\t" + blockDependencyNum.ToString() + "\t" + blockDependencySuffix;

            //Custom Script dependency num
            TableRow customScriptDependencyRow = new TableRow();
            string customScriptDependencySuffix = string.Empty;
            int customScriptDependencyNum = summary.CustomScriptGraphicDependencyNum;
            if (customScriptDependencyNum > 1)
            {
                customScriptDependencySuffix = Properties.Resources.IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX1;
            }
            else
            {
                customScriptDependencySuffix = Properties.Resources.IDS_VALIDATION_CUSTOM_SCRIPT_DEPEND_CNT_SUFFIX2;
            }
            TableCell customScriptDependencyData = new TableCell(new Paragraph(new Run(customScriptDependencyNum.ToString())));
            TableCell customScriptDependencyInfoData = new TableCell(new Paragraph(new Run(customScriptDependencySuffix)));
            customScriptDependencyRow.Cells.Add(customScriptDependencyData);
            customScriptDependencyRow.Cells.Add(customScriptDependencyInfoData);
            m_logInfo += "\r\n\t" + customScriptDependencyNum.ToString() + "\t" + customScriptDependencySuffix;

            // The row order here sets the display order. It matches the order in which the log
            // lines were appended above.
            tableRowGroup.Rows.Add(errorRow);
            tableRowGroup.Rows.Add(warningRow);
            tableRowGroup.Rows.Add(familyNumRow);
            tableRowGroup.Rows.Add(partNumRow);
            tableRowGroup.Rows.Add(blockDependencyRow);
            tableRowGroup.Rows.Add(customScriptDependencyRow);
            table.RowGroups.Add(tableRowGroup);


            container.Blocks.Add(data);
            container.Blocks.Add(table);

            return container;
        }

        /// <summary>
        /// Adds the closing section that points the user to the saved log file.
        /// </summary>
        private Section OutputLogInfo(string filePath)
        {
            Section container = new Section();
            Paragraph title = new Paragraph();
            title.FontSize = 11;
            title.TextDecorations = TextDecorations.Underline;
            string logFileTitle = Properties.Resources.IDS_VALIDATION_LOG_TITLE;
            title.Inlines.Add(new Run(logFileTitle));
            container.Blocks.Add(title);


            Paragraph data = new Paragraph();

            string logInfo = Properties.Resources.IDS_VALIDATION_TIP_LOG_FILE_CREATION;
            data.Inlines.Add(new Run(logInfo));

            Hyperlink hyperlink = new Hyperlink(new Run(filePath));
            // The Uri constructor throws UriFormatException if filePath is not an absolute path,
            // because UriKind.Absolute is required.
            hyperlink.NavigateUri = new Uri(filePath, UriKind.Absolute);
            // Inside a FlowDocument that is not hosted in a navigation frame, a Hyperlink does
            // nothing by itself, so the click is handled here.
            hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
            data.Inlines.Add(hyperlink);
            container.Blocks.Add(data);

            return container;
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the operating system open the file URI with whatever
            // application is associated with it.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops it from routing any further.
            e.Handled = true;
        }


        /// <summary>
        /// Writes whatever m_logInfo currently holds, replacing any existing file. Output calls it
        /// after building all sections; a separate call writes the text from the last Output run,
        /// or nothing if Output has not run yet.
        /// </summary>
        public void RecordLogFile(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            // File.Create opens a new file for writing. Any IO failure here propagates out of
            // Output before the log link section is added.
            using (System.IO.FileStream fs = System.IO.File.Create(filePath))
            {
                // The buffered text is encoded as UTF-8 and written in a single write.
                byte[] destStr = new UTF8Encoding(true).GetBytes(m_logInfo);
                fs.Write(destStr, 0, destStr.Length);
            }
        }
    }
}
