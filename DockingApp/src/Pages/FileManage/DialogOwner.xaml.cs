/*
 * Adds or renames an owner name and keeps three copies in step: the OWNER table in the SQLite
 * database, global_var.totalOwnerQueryItemList and the ListBox passed in. OkButton_Click picks
 * addItem or updateItem. Each returns false after a warning dialog for an empty or duplicate name,
 * and true when it saved. Each also returns true, saving nothing, when TextBox_TextChanged has
 * flagged a character from \ / : * ? " < > |. A rename also rewrites every DATA_TABLE row whose
 * AgentID holds the old name, clears all owner-query checks and starts the list refresh worker.
 */
using DockingApp.BackUpProc;
using DockingApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;


namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// DialogOwner.xaml 的互動邏輯
    /// </summary>
    public partial class DialogOwner : UserControl
    {
        /// <summary>
        /// Database helper used for every insert, update and query here; all commands target
        /// global_var.DB_Name.
        /// </summary>
        DatabaseStructure DB = new DatabaseStructure();

        /// <summary>
        /// Set by TextBox_TextChanged; it starts true, so a box that has not been edited passes
        /// this check.
        /// </summary>
        private bool isOwnerNameValid = true;

        public DialogOwner()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(OwnerBox);
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a '...' SQL literal, e.g. a'b becomes
        /// a''b.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        public bool addItem(ListBox allOwner)
        {
            // A name flagged as invalid returns true with no dialog and no database write.
            if (!isOwnerNameValid)
            {
                return true;
            }
            // An empty name shows a modal warning owned by this control's window and returns
            // false.
            if (OwnerBox.Text == "")
            {
                DialogText msg = new DialogText();
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerEmpty;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strOwner,
                    Content = msg,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button confirmButton = new Button
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style),
                };
                dialogWarning.Buttons = new Button[] { confirmButton };
                confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                return false;
            }
            // Items.Contains compares strings exactly, so a name that differs only in case counts
            // as new. On a duplicate, the text is reselected for retyping.
            if (allOwner.Items.Contains(OwnerBox.Text))
            {
                DialogText msg = new DialogText();
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerExist;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strOwner,
                    Content = msg,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button confirmButton = new Button
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style),
                };
                dialogWarning.Buttons = new Button[] { confirmButton };
                confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                OwnerBox.Focus();
                OwnerBox.SelectAll();
                return false;
            }

            string data = "INSERT INTO " + global_var.OWNER_TABLE + " (OWNER) VALUES ('" + EscapeSql(OwnerBox.Text) + "');";
            DB.SQLiteCmdExecution(global_var.DB_Name, data);

            // The new name is appended to both the query list and the ListBox, unchecked.
            global_var.totalOwnerQueryItemList.Add(new ComboBoxQueryItem { ItemName = OwnerBox.Text, IsChecked = false });
            allOwner.Items.Add(OwnerBox.Text);

            OwnerBox.Text = "";
            return true;
        }

        public bool updateItem(ListBox allOwner)
        {
            // Requires a selected item in allOwner, because SelectedItem is read before any check.
            string selectItemOwner = allOwner.SelectedItem.ToString();
            List<string> agentID = new List<string>();
            List<string> camera = new List<string>();
            List<string> url = new List<string>();
            string modifyOwnerName = OwnerBox.Text;
            Console.WriteLine("selectItemOwner = {0}, modifyOwnerName = {1}", selectItemOwner, modifyOwnerName);

            if (!isOwnerNameValid)
            {
                return true;
            }
            if (modifyOwnerName == "")
            {
                DialogText msg = new DialogText();
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerEmpty;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strOwner,
                    Content = msg,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button confirmButton = new Button
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style),
                };
                dialogWarning.Buttons = new Button[] { confirmButton };
                confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                return false;
            }

            // The new name is checked against all items, including the selected one, so renaming
            // to the same name is rejected as existing.
            if (allOwner.Items.Contains(OwnerBox.Text))
            {
                DialogText msg = new DialogText();
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerExist;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strOwner,
                    Content = msg,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button confirmButton = new Button
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style),
                };
                dialogWarning.Buttons = new Button[] { confirmButton };
                confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                OwnerBox.Focus();
                OwnerBox.SelectAll();
                return false;
            }

            string data = "UPDATE " + global_var.OWNER_TABLE + " SET OWNER = '" + EscapeSql(modifyOwnerName) + "' WHERE OWNER = '"
                    + EscapeSql(selectItemOwner) + "'";
            DB.SQLiteCmdExecution(global_var.DB_Name, data);

            ComboBoxQueryItem ownerName = new ComboBoxQueryItem();
            ownerName.ItemName = modifyOwnerName;
            ownerName.IsChecked = false;
            // The query list is addressed at SelectedIndex + 1, so ListBox item 0 maps to list
            // entry 1.
            global_var.totalOwnerQueryItemList[allOwner.SelectedIndex + 1] = ownerName;

            // LIKE '%old%' also returns rows where the old name is only part of a longer value;
            // the loop below sorts those out.
            data = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE AgentID LIKE '%" + EscapeSql(selectItemOwner) + "%';"; //搜尋出選中的owner的所有row
            SQLiteDataReader sqliteDataReader = DB.SQLiteCmdResultData(global_var.DB_Name, data);

            while (sqliteDataReader.Read())
            {
                string tmpAgentID = sqliteDataReader["AgentID"].ToString();
                // A value equal to the old name is replaced outright. Otherwise only the entry
                // equal to the old name is replaced, as in AddOwner.
                if (tmpAgentID == selectItemOwner)
                {
                    tmpAgentID = modifyOwnerName;
                }
                else
                {
                    // A negative index skips the row. Otherwise selectItemOwner.Length characters
                    // at that index are swapped for the new name, which may have a different
                    // length.
                    int index = DatabaseMethod.FindJoinedNameIndex(tmpAgentID, selectItemOwner);
                    if (index < 0)
                        continue;
                    tmpAgentID = tmpAgentID.Remove(index, selectItemOwner.Length).Insert(index, modifyOwnerName);
                }

                // Rows are collected first and updated only after the reader is closed.
                agentID.Add(tmpAgentID);
                camera.Add(sqliteDataReader["CAMERA"].ToString());
                url.Add(sqliteDataReader["URL"].ToString());
            }

            sqliteDataReader.Close();

            for (int index = 0; index < agentID.Count; index++)
            {
                // Each collected row is matched back by its URL and CAMERA pair, so every row
                // sharing that pair gets the new AgentID.
                data = "UPDATE " + global_var.DATA_TABLE + " SET AgentID = '" + EscapeSql(agentID[index]) + "' WHERE URL = '"
                 + EscapeSql(url[index]) + "' AND CAMERA = '" + EscapeSql(camera[index]) + "';";
                DB.SQLiteCmdExecution(global_var.DB_Name, data);
            }

            // Replacing the item by index keeps the renamed owner in the same position.
            allOwner.Items[allOwner.SelectedIndex] = modifyOwnerName;

            // Unchecking every entry and clearing isOwnerQuery drops any owner filter before the
            // refresh.
            for (int index = 0; index < global_var.totalOwnerQueryItemList.Count; index++)
            {
                global_var.totalOwnerQueryItemList[index].IsChecked = false;
            }
            global_var.isOwnerQuery = false;

            // RunWorkerAsync throws if the worker is already running, so a refresh already in
            // progress is left to finish instead of being restarted.
            if (!FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
            {
                FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
            }

            return true;
        }

        /// <summary>
        /// isAdd chooses between inserting a new owner and renaming allOwner's selected item; the
        /// result is returned unchanged.
        /// </summary>
        public bool OkButton_Click(bool isAdd, ListBox allOwner)
        {
            bool isValid = false;
            if (isAdd)
            {
                isValid = addItem(allOwner);
            }
            else
            {
                isValid = updateItem(allOwner);
            }
            return isValid;
        }

        /// <summary>
        /// The pattern matches any of \ / : * ? " &lt; &gt; |. A match turns the border red and
        /// blocks saving; text without them marks the name valid again.
        /// </summary>
        private void TextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            Regex regex = new Regex("[\\\\/:*?\"<>|]");

            if (regex.IsMatch(OwnerBox.Text))
            {
                OwnerBox.BorderBrush = Brushes.Red;
                isOwnerNameValid = false;
            }
            else
            {
                isOwnerNameValid = true;
            }
        }

    }
}
