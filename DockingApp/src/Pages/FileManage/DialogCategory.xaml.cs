/*
 * Adds a new category or renames the selected one, using the name typed into CateBox and the list
 * box of all categories passed in by the caller. Adding rejects empty or duplicate names with a
 * modal warning. Otherwise it inserts a row into the category table and appends the name to the
 * shared query list and the list box. Renaming updates the category table, rewrites the CATEGORY
 * field of matching data-table rows, resets the category filter and starts a background refresh.
 * isCategoryNameValid is set by the text-changed handler and read by both paths, and
 * OkButton_Click picks which path runs.
 */
using DockingApp.BackUpProc;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using global_var = DockingApp.global_var;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// DialogCategory.xaml 的互動邏輯
    /// </summary>
    public partial class DialogCategory : UserControl
    {
        /// <summary>
        /// Database helper used for every command this dialog runs; each call passes
        /// global_var.DB_Name.
        /// </summary>
        private DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// Set by TextBox_TextChanged on each edit; it starts true, so a name counts as valid until
        /// a forbidden character is typed.
        /// </summary>
        private bool isCategoryNameValid = true;

        /// <summary>
        /// constructor
        /// </summary>
        public DialogCategory()
        {
            InitializeComponent();

            // Focus is set once the control is loaded, so typing goes straight into CateBox when
            // the dialog opens.
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// the event when the dialog is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this.CateBox);
        }

        /// <summary>
        /// escape a value for use inside an SQL string literal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside the quoted SQL literal, e.g.
            // it's becomes it''s; null is passed through unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// add category item
        /// </summary>
        /// <param name="allCategory"></param>
        /// <returns></returns>
        public bool addItem(ListBox allCategory)
        {
            // A false result from the checks below tells the caller the add did not happen.
            if (isCategoryNameValid)
            {
                // An empty name shows a modal warning owned by the host window; ShowDialog blocks
                // until its single confirm button closes it.
                if (this.CateBox.Text == "")
                {
                    DialogText msg = new DialogText();
                    msg.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryEmpty;

                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strCategory,
                        Content = msg,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    Button close = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                    dialogWarning.Buttons = new Button[] { close };
                    close.Click += (ss, ee) => { dialogWarning.Close(); };

                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();

                    return false;
                }

                // The duplicate check is an exact, case-sensitive string match against the list
                // box items, so "Cam" and "cam" can both exist.
                if (allCategory.Items.Contains(this.CateBox.Text))
                {
                    DialogText msg = new DialogText();
                    msg.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryExist;

                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strCategory,
                        Content = msg,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    Button close = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                    dialogWarning.Buttons = new Button[] { close };
                    close.Click += (ss, ee) => { dialogWarning.Close(); };

                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();

                    // After the warning the text is selected so the user can retype the name
                    // directly.
                    this.CateBox.Focus();
                    this.CateBox.SelectAll();
                    return false;
                }


                // The row is inserted first, then the same name is appended to the shared query
                // list and the list box, keeping all three in step.
                string insert_sqlcmd = "INSERT INTO " + global_var.CATEGORY_TABLE + " (CATEGORY) VALUES ('" + EscapeSql(this.CateBox.Text) + "');";
                DB.SQLiteCmdExecution(global_var.DB_Name, insert_sqlcmd);
                global_var.totalCategoryQueryItemList.Add(new ComboBoxQueryItem { ItemName = this.CateBox.Text, IsChecked = false });
                allCategory.Items.Add(this.CateBox.Text);
                this.CateBox.Text = "";

            }

            return true;
        }
        /// <summary>
        /// update category item
        /// </summary>
        /// <param name="allCategory"></param>
        /// <returns></returns>
        public bool updateItem(ListBox allCategory)
        {

            // Requires a selected item; SelectedItem is dereferenced before any check.
            string oldCategory = allCategory.SelectedItem.ToString();
            List<string> searchData_category = new List<string>();
            List<string> searchData_camera = new List<string>();
            List<string> searchData_url = new List<string>();

            String newCate = this.CateBox.Text;

            // An empty or invalid new name returns false without a warning, only refocusing the
            // box.
            if (newCate == "" || !isCategoryNameValid)
            {
                this.CateBox.Focus();
                return false;
            }

            // This is also true when the new name equals the selected one, so renaming to the same
            // text shows the exists warning.
            if (allCategory.Items.Contains(this.CateBox.Text))
            {
                DialogText msg = new DialogText();
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryExist;

                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strCategory,
                    Content = msg,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button close = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                dialogWarning.Buttons = new Button[] { close };
                close.Click += (ss, ee) => { dialogWarning.Close(); };

                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();

                this.CateBox.Focus();
                this.CateBox.SelectAll();
                return false;
            }

            //update DataTable
            string update_sqlcmd = "UPDATE " + global_var.CATEGORY_TABLE + " SET CATEGORY = '" + EscapeSql(newCate) + "' WHERE CATEGORY = '" + EscapeSql(oldCategory) + "'";
            DB.SQLiteCmdExecution(global_var.DB_Name, update_sqlcmd);
            var totalCategoryQueryItem = new ComboBoxQueryItem();
            totalCategoryQueryItem.ItemName = newCate;
            totalCategoryQueryItem.IsChecked = false;

            // The shared query list is indexed one ahead of the list box, e.g. list box item 0
            // maps to entry 1; the replacement entry starts unchecked.
            global_var.totalCategoryQueryItemList[allCategory.SelectedIndex + 1] = totalCategoryQueryItem;


            //update RecTable
            update_sqlcmd = "SELECT * FROM " + global_var.DATA_TABLE +
            " WHERE CATEGORY LIKE '%" + EscapeSql(oldCategory) + "%';";
            // LIKE '%old%' matches any CATEGORY containing the old name. A value equal to the old
            // name is replaced whole. Otherwise only the entry equal to the old name is replaced,
            // e.g. old "A", new "B": "A, AB" becomes "B, AB".
            SQLiteDataReader sqlite_datareader = DB.SQLiteCmdResultData(global_var.DB_Name, update_sqlcmd);
            while (sqlite_datareader.Read())
            {
                string fusionCate = sqlite_datareader["CATEGORY"].ToString();
                if (fusionCate == oldCategory)
                {
                    fusionCate = newCate;
                }
                else
                {
                    // FindJoinedNameIndex locates the old name as an entry inside the joined
                    // value; a negative result leaves the row out of the update lists.
                    int index = DatabaseMethod.FindJoinedNameIndex(fusionCate, oldCategory);
                    if (index < 0)
                    {
                        continue;
                    }
                    // Only the matched span is swapped, so the text before and after it,
                    // separators included, is kept.
                    fusionCate = fusionCate.Remove(index, oldCategory.Length).Insert(index, newCate);
                }
                searchData_category.Add(fusionCate);
                searchData_camera.Add(sqlite_datareader["CAMERA"].ToString());
                searchData_url.Add(sqlite_datareader["URL"].ToString());
            }

            // All matching rows are collected into the three parallel lists and the reader is
            // closed before any UPDATE runs, so no write happens while the SELECT is open.
            sqlite_datareader.Close();


            for (int i = 0; i < searchData_category.Count; i++)
            {
                // Each row is addressed by its URL and CAMERA pair, so every row sharing that pair
                // gets the same rewritten value.
                update_sqlcmd = "UPDATE " + global_var.DATA_TABLE + " SET CATEGORY = '" + EscapeSql(searchData_category[i]) + "' WHERE URL = '" + EscapeSql(searchData_url[i]) + "' AND CAMERA = '" + EscapeSql(searchData_camera[i]) + "';";
                DB.SQLiteCmdExecution(global_var.DB_Name, update_sqlcmd);
            }

            // Writing the new string into Items replaces the entry in place, keeping its position
            // and index.
            allCategory.Items[allCategory.SelectedIndex] = newCate;

            // Every category checkbox is cleared and the category filter is turned off, so the
            // refreshed list is not filtered by a name that may no longer exist.
            for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
            {
                global_var.totalCategoryQueryItemList[i].IsChecked = false;
            }

            global_var.isCategoryQuery = false;

            // The refresh starts only when the shared worker is idle; if it is already running, no
            // second run is queued.
            if (!DockingApp.Pages.FileManage.FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
            {
                DockingApp.Pages.FileManage.FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
            }
            return true;
        }

        /// <summary>
        /// // OK button click
        /// </summary>
        /// <param name="isAdd"></param>
        /// <param name="allCategory"></param>
        /// <returns></returns>
        public bool OkButton_Click(bool isAdd, ListBox allCategory)
        {
            // The result is passed straight through from addItem or updateItem.
            bool found_toggle = false;

            if (isAdd)
            {
                found_toggle = addItem(allCategory);
            }
            else
            {
                found_toggle = updateItem(allCategory);
            }
            return found_toggle;
        }

        private void TextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Matches any of the characters Windows forbids in file names; a match turns the
            // border red and clears the flag that gates both add and rename.
            Regex pattern = new Regex(@"[\\/:*?""<>|]");
            if (pattern.IsMatch(CateBox.Text))
            {
                CateBox.BorderBrush = Brushes.Red;
                isCategoryNameValid = false;
            }
            else
            {
                isCategoryNameValid = true;
            }

        }

    }
}
