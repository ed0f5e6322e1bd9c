/*
 * Builds a plain text report in an off-screen RichTextBox: the run time and a 60-dash rule first,
 * then each group name followed by its tweaks' names and values. It then asks the user for a file
 * name and saves the text there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SystemTweakUI.Classes
{
    public class ReportSaveToRTF
    {
        public static void SaveReportFile(List<TweakGroup> groups)
        {
            RichTextBox box = new RichTextBox();
            string runOn = "Run On: " + DateTime.Now.ToString();
            box.AppendText(runOn);
            box.AppendText(Environment.NewLine);
            box.AppendText(new string('-', 60));
            box.AppendText(Environment.NewLine);

            for (int g = 0; g < groups.Count; g++) {
                box.AppendText(groups[g].GroupName);
                box.AppendText(Environment.NewLine);
                for (int t = 0; t < groups[g].Tweaks.Count; t++)
                {
                    box.AppendText(groups[g].Tweaks[t].Name);
                    int length = groups[g].Tweaks[t].Name.Trim().Length;
                    // Pads so values line up near column 50: a 12-character name gets 38 spaces,
                    // while a 55-character name gets 5 because of Math.Abs; only the trimmed
                    // length is counted.
                    int spaces = Math.Abs(50 - length);
                    box.AppendText(new string(' ', spaces));
                    box.AppendText(groups[g].Tweaks[t].Value);
                    box.AppendText(Environment.NewLine);
                }
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "*.rtf"; // Default file extension
            dlg.Filter = "RTF Files|*.rtf"; // Filter files by extension            
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (dlg.FileName.Length > 0)
                    box.SaveFile(dlg.FileName, RichTextBoxStreamType.PlainText);
            }
        }
    }
}
