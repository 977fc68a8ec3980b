/*
 * Builds the release-note view for one device model. It looks the model up in the release-note
 * table of FirmwareManager and adds one ReleaseNoteUnit per entry, each holding the version, the
 * date and a numbered list of notes in the user's language.
 */
#pragma warning disable CS8981
#pragma warning disable CS8618

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DockingApp.Pages.ReleaseNote;
using static DockingApp.FirmwareManager;

namespace DockingApp.Pages.ReleaseNote
{
    /// <summary>
    /// Interaction logic for releasenote.xaml
    /// </summary>
    public partial class ReleaseNote : UserControl
    {
        public ReleaseNote(string modelName)
        {
            this.InitializeComponent();

            var lang = global_var.UserLanguage;

            List<FirmwareReleaseNoteInfo> DPBinfos = null;

            // For an unknown model, the page keeps its XAML content, and nothing is cleared or
            // added.
            if (!releaseNoteIniContent.DriveProBody.TryGetValue(modelName, out DPBinfos))
            {
                return;
            }

            // The language is checked against the first entry, and each entry is then read with it.
            // An entry lacking that language falls back to "en-US", or shows no notes.
            // The list must not be empty.
            FirmwareReleaseNoteInfo info = DPBinfos[0];

            ReleaseNoteUnit releaseNoteUnit = null;

            string strVersion = DockingApp.Resources.Resources.strVersion;
            string strDate = DockingApp.Resources.Resources.strDate;

            if(!info.note.ContainsKey(lang))
            {
                lang = "en-US";
            }

            // Clearing first makes the shown units match this model's entries exactly.
            releaseNoteInfo.Children.Clear();
            for (int i = 0; i < DPBinfos.Count; i++)
            {
                FirmwareReleaseNoteInfo i_info = DPBinfos[i];
                releaseNoteUnit = new ReleaseNoteUnit();

                releaseNoteUnit.releaseVersion.Text = strVersion + " " + i_info.version;
                releaseNoteUnit.releaseDate.Text = strDate + " " + i_info.date;
                releaseNoteUnit.releaseContent.Text += "\n";

                List<string> notes = i_info.note.ContainsKey(lang) ? i_info.note[lang]
                    : i_info.note.ContainsKey("en-US") ? i_info.note["en-US"] : new List<string>();

                for (int j = 0; j < notes.Count; j++)
                {
                    // Notes are numbered from 1, so notes "a" and "b" append "1. a\n2. b\n" after
                    // the leading newline.
                    releaseNoteUnit.releaseContent.Text += (j + 1).ToString();
                    releaseNoteUnit.releaseContent.Text += ". ";
                    releaseNoteUnit.releaseContent.Text += notes[j];
                    releaseNoteUnit.releaseContent.Text += "\n";
                }

                // A separator rule shows under every unit except the last; for example, three
                // entries get two rules.
                if (i != DPBinfos.Count - 1)
                {
                    releaseNoteUnit.HRule.Visibility = Visibility.Visible;
                }

                releaseNoteInfo.Children.Add(releaseNoteUnit);
            }

        }


    }
}
