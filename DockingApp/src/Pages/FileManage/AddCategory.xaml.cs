/*
 * Lets the user list, add, rename and delete categories kept in a SQLite category table, keeping
 * the list control allCategory, the shared global_var.totalCategoryQueryItemList and the CATEGORY
 * field of data rows in step. The constructor fills allCategory from the table, and selection
 * changes decide which of the three buttons are usable. Adding and renaming go either through a
 * modal ModernDialog hosting DialogCategory or through inline text boxes, whose Enter key and
 * buttons call AddOneCategoryToList or AddModifyCategoryToList. Delete and rename rewrite each
 * data row whose joined category value holds the old name, then clear all query checks and start
 * the shared refresh worker.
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
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// AddCategory.xaml 的互動邏輯
    /// </summary>
    public partial class AddCategory : UserControl
    {
        /// <summary>
        /// Shared by the add and rename text boxes: whichever box last changed its text sets it,
        /// and both GotFocus handlers read it to choose the border colour. It starts true, so an
        /// untouched box counts as valid.
        /// </summary>
        private bool isCategoryNameValid = true;
        /// <summary>
        /// One database helper for the control's lifetime; every query and command below goes
        /// through it with global_var.DB_Name.
        /// </summary>
        private DatabaseStructure DB = new();
        #region Constructor
        /// <summary>
        /// Builds the control, then fills allCategory with the CATEGORY column of each row in the
        /// category table, in the order the reader returns them.
        /// </summary>
        public AddCategory()
        {
            InitializeComponent();

            // Buttons stay disabled while the list loads; the call at the end turns on only Add,
            // because nothing is selected yet.
            DisableAllBtn();

            // 列出當前有的類別
            string SQLCmd = "SELECT * FROM " + global_var.CATEGORY_TABLE + ";";
            SQLiteDataReader DB_Result = DB.SQLiteCmdResultData(global_var.DB_Name, SQLCmd);
            // Cleared first so the list mirrors the table; positions in allCategory are later
            // used, shifted by one, as positions in global_var.totalCategoryQueryItemList.
            allCategory.Items.Clear();
            while (DB_Result.Read())
            {
                allCategory.Items.Add(DB_Result["CATEGORY"].ToString());
            }
            DB_Result.Close();

            // With false, Add is enabled and Delete and Modify stay disabled in the disabled
            // colour.
            EnableAllBtn(false);
        }
        #endregion
        #region Button


        /// <summary>
        /// Opens a modal dialog hosting DialogCategory for a new name. Clearing the selection here
        /// also disables Delete and Modify through the selection handler while the dialog is open.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            allCategory.IsEnabled = false;
            allCategory.SelectedIndex = -1;

            categoryName.Focus();
            DialogCategory cateroty = new();
            ModernDialog dialogEditOwnerCategory = new()
            {
                Title = DockingApp.Resources.Resources.strAddCategory,
                Content = cateroty,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_OK = new()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            // Both buttons are disabled before DialogCategory.OkButton_Click runs, so a second
            // click can't repeat the add while it works. The true argument is the add path; the
            // rename dialog passes false. Only success records the tracking events; either way the
            // dialog closes and the list and button panel come back.
            btn_OK.Click += (ss, ee) =>
            {
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                if (cateroty.OkButton_Click(true, allCategory) == true)
                {
                    dialogEditOwnerCategory.DialogResult = true;
                    //track
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_AddCategory);
                    //Google Analytics
                    Dictionary<string, object> parameters = new() { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.AddCategory } };
                    global_var.GA4tracker.trackEventAsync(parameters, TrackingClasses_GA4.EventName.OwnerCategory);

                    dialogEditOwnerCategory.Close();
                }
                else
                {
                    btn_Cancel.IsEnabled = true;
                    dialogEditOwnerCategory.Close();
                }
                allCategory.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            // Cancel closes without changes and restores the list and button panel, the same way
            // the end of the OK handler does.
            btn_Cancel.Click += (ss, ee) =>
            {
                dialogEditOwnerCategory.DialogResult = false;
                dialogEditOwnerCategory.Close();
                allCategory.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            // ShowDialog blocks until one of the two handlers closes the dialog.
            dialogEditOwnerCategory.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogEditOwnerCategory.ShowDialog();
        }
        /// <summary>
        /// Inline add box: Enter tries to add the typed name and hides the input panel only on
        /// success, so a rejected name stays editable. Escape leaves without adding.
        /// </summary>
        private void CategoryName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (AddOneCategoryToList() == true)
                {
                    BtnPanel.Visibility = Visibility.Visible;
                    CategoryInputPanel.Visibility = Visibility.Collapsed;
                    allCategory.IsEnabled = true;
                }

            }
            else if (e.Key == Key.Escape)
            {
                BtnPanel.Visibility = Visibility.Visible;
                CategoryInputPanel.Visibility = Visibility.Collapsed;
                allCategory.IsEnabled = true;
            }
        }
        /// <summary>
        /// The border shows the validity left by the last text change: red for a name with a
        /// forbidden character, otherwise the colour from the hex string.
        /// </summary>
        private void CategoryName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (isCategoryNameValid)
            {
                Color Cl = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                categoryName.BorderBrush = new SolidColorBrush(Cl);
            }
            else
            {
                categoryName.BorderBrush = Brushes.Red;
            }


        }
        /// <summary>
        /// Losing focus always resets the border to light gray, whatever the validity.
        /// </summary>
        private void CategoryName_LostFocus(object sender, RoutedEventArgs e)
        {
            categoryName.BorderBrush = Brushes.LightGray;
        }
        /// <summary>
        /// Flags any of \ / : * ? " &lt; &gt; | on every keystroke. For example, "a/b" turns the
        /// border red and sets the shared flag to false, while "ab" sets it back to true.
        /// </summary>
        private void CategoryName_TextChanged(object sender, TextChangedEventArgs e)
        {
            Regex r = new(@"[\\/:*?""<>|]"); //检测特殊字符
            if (r.IsMatch(categoryName.Text) == true)
            {
                categoryName.BorderBrush = Brushes.Red;
                isCategoryNameValid = false;
            }
            else
            {
                Color c = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                categoryName.BorderBrush = new SolidColorBrush(c);
                isCategoryNameValid = true;
            }
        }
        /// <summary>
        /// Adds the text of categoryName when the shared flag is true. Empty text and a name
        /// already in allCategory each show a one-button warning owned by this window and return
        /// false. Otherwise the name is inserted into the category table, appended unchecked to the
        /// shared query list and to allCategory, and the box is cleared. Appending at the end of
        /// both lists keeps position i in allCategory at position i + 1 in the shared list.
        /// </summary>
        private bool AddOneCategoryToList()
        {
            if (isCategoryNameValid == true)
            {
                if (categoryName.Text == "")
                {
                    // Empty text is refused; returning false keeps the caller's input panel open.
                    DialogText dialog = new();
                    dialog.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryEmpty;
                    ModernDialog dialogWarning = new()
                    {
                        Title = DockingApp.Resources.Resources.strCategory,
                        Content = dialog,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    Button ok = new()
                    {
                        Content = DockingApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { ok };
                    ok.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();
                    return false;
                }
                else if (allCategory.Items.Contains(categoryName.Text) == true)
                {
                    DialogText dialog = new();
                    dialog.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryExist;
                    ModernDialog dialogWarning = new()
                    {
                        Title = DockingApp.Resources.Resources.strCategory,
                        Content = dialog,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    Button ok = new()
                    {
                        Content = DockingApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { ok };
                    ok.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();
                    // Focus returns with the text selected, so the duplicate can be retyped at
                    // once.
                    categoryName.Focus();
                    categoryName.SelectAll();
                    return false;
                }
                else
                {
                    // Add Category To DB
                    string SQLCmd = "INSERT INTO " + global_var.CATEGORY_TABLE + " (CATEGORY) VALUES ('" + EscapeSqlText(categoryName.Text) + "');";
                    DB.SQLiteCmdExecution(global_var.DB_Name, SQLCmd);

                    global_var.totalCategoryQueryItemList.Add(new ComboBoxQueryItem()
                    {
                        ItemName = categoryName.Text,
                        IsChecked = false
                    });
                    allCategory.Items.Add(categoryName.Text);

                    // Clearing the box fires TextChanged, and an empty string matches no forbidden
                    // character, so the shared flag goes back to true.
                    categoryName.Text = "";
                }
            }
            return true;

        }

        /// <summary>
        /// Same outcome as pressing Enter in the inline add box.
        /// </summary>
        private void BtnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            if (AddOneCategoryToList() == true)
            {
                BtnPanel.Visibility = Visibility.Visible;
                CategoryInputPanel.Visibility = Visibility.Collapsed;
                allCategory.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same as Escape: the input panel closes and nothing is added, but the typed text stays in
        /// the box.
        /// </summary>
        private void BtnAddCategoryCancel_Click(object sender, RoutedEventArgs e)
        {
            BtnPanel.Visibility = Visibility.Visible;
            CategoryInputPanel.Visibility = Visibility.Collapsed;
            allCategory.IsEnabled = true;

        }
        /// <summary>
        /// Asks for confirmation, then removes the selected category from the category table, the
        /// shared query list and each data row that carries it. Afterwards it clears all query
        /// checks and refreshes the data list. It returns at once when nothing is selected.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (allCategory.SelectedIndex == -1)
            {
                return;
            }

            // Captured before the dialog opens, so the OK handler works on the name that was
            // selected then.
            string SelectItemCategory = allCategory.SelectedItem.ToString();
            List<string> deletedCategoryList = new();
            List<string> deletedDeviceList = new();
            List<string> deletedURLList = new();

            DialogText dialog = new();
            dialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Delete;
            ModernDialog dialogDelete = new()
            {
                Title = DockingApp.Resources.Resources.strDeleteCategory,
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button ok = new()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button cancel = new()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            dialogDelete.Buttons = new Button[] { ok, cancel };
            cancel.Click += (ss, ee) =>
            {
                dialogDelete.Close();
            };
            ok.Click += (ss, ee) =>
            {
                // The dialog closes first, and the database work below runs after it is gone.
                dialogDelete.Close();
                // Delete Category From DB
                string SQLCmd = "DELETE FROM " + global_var.CATEGORY_TABLE + " WHERE CATEGORY = '" + EscapeSqlText(SelectItemCategory) + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, SQLCmd);

                // The shared list is one entry ahead of allCategory, so selected index 2 removes
                // shared entry 3. This must run before the item leaves allCategory, while
                // SelectedIndex still points at it.
                global_var.totalCategoryQueryItemList.RemoveAt(allCategory.SelectedIndex + 1);

                // 修改Data Table
                SQLCmd = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE CATEGORY LIKE '%" + EscapeSqlText(SelectItemCategory) + "%';";
                SQLiteDataReader DB_Result = DB.SQLiteCmdResultData(global_var.DB_Name, SQLCmd);
                while (DB_Result.Read())
                {
                    string originCategory = DB_Result["CATEGORY"].ToString();
                    // A value equal to the old name is exactly that one category and the field
                    // becomes empty.
                    if (originCategory == SelectItemCategory)
                    {
                        originCategory = "";
                    }
                    else
                    {
                        // The name is cut out of the joined value together with one two-character
                        // separator. "A, Work, B" gives index 3, and 3 + 4 is not the length 10,
                        // so Remove(3, 6) leaves "A, B". In "A, Work" (length 7) the name ends the
                        // value, so Remove(1, 6) drops the separator before it and leaves "A".
                        int index = DatabaseMethod.FindJoinedNameIndex(originCategory, SelectItemCategory);
                        if (index < 0)
                        {
                            // Rows where no index is found are left out of the update lists and
                            // keep their value.
                            continue;
                        }
                        if (index + SelectItemCategory.Length == originCategory.Length)
                        {
                            originCategory = originCategory.Remove(index - 2, SelectItemCategory.Length + 2);
                        }
                        else
                        {
                            originCategory = originCategory.Remove(index, SelectItemCategory.Length + 2);
                        }
                    }
                    // The three lists stay parallel: entry i of each describes the same row.
                    deletedCategoryList.Add(originCategory);

                    deletedDeviceList.Add(DB_Result["CAMERA"].ToString());
                    deletedURLList.Add(DB_Result["URL"].ToString());
                }
                DB_Result.Close();

                // Updates run only after the reader is closed, and each row is addressed by its
                // URL and CAMERA pair. A row whose value became "" is saved with an empty
                // category.
                for (int i = 0; i < deletedCategoryList.Count; i++)
                {
                    SQLCmd = "UPDATE " + global_var.DATA_TABLE + " SET CATEGORY = '" + EscapeSqlText(deletedCategoryList[i]) + "' WHERE URL = '" + EscapeSqlText(deletedURLList[i]) + "' AND CAMERA = '" + EscapeSqlText(deletedDeviceList[i]) + "';";
                    DB.SQLiteCmdExecution(global_var.DB_Name, SQLCmd);
                }
                // Removing the selected item leaves nothing selected in the list.
                allCategory.Items.Remove(allCategory.SelectedItem);

                // Every query check is cleared and the category query flag is turned off before
                // the refresh starts.
                for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                {
                    global_var.totalCategoryQueryItemList[i].IsChecked = false;
                }
                global_var.isCategoryQuery = false;
                // A refresh starts only if the shared worker is idle; if it is busy, this change
                // starts none.
                if (FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy == false)
                {
                    FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
                }
                //track
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_DeleteCategory);
                //Google Analytics
                Dictionary<string, object> parameters = new() { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.DeleteCategory } };
                global_var.GA4tracker.trackEventAsync(parameters, TrackingClasses_GA4.EventName.OwnerCategory);
            };

            // Nothing is deleted unless OK is pressed; Cancel only closes the dialog.
            dialogDelete.ShowDialog();
        }
        /// <summary>
        /// Opens a modal rename dialog whose DialogCategory is prefilled with the selected name;
        /// ModifyName gets the same text for the inline path. The button panel stays hidden and the
        /// list disabled until OK or Cancel restores them.
        /// </summary>
        private void BtnModify_Click(object sender, EventArgs e)
        {
            if (allCategory.SelectedIndex == -1)
            {
                return;
            }
            BtnPanel.Visibility = Visibility.Collapsed;
            allCategory.IsEnabled = false;
            string selectItemCategory = allCategory.SelectedItem.ToString();
            ModifyName.Text = selectItemCategory;
            ModifyName.Focus();

            DialogCategory editCategory = new();
            ModernDialog dialogEditOwner = new()
            {
                Title = DockingApp.Resources.Resources.str_Edit,
                Content = editCategory,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_OK = new()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            editCategory.CateBox.Text = selectItemCategory;

            btn_OK.Click += (ss, ee) =>
            {
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                // False selects the rename path of OkButton_Click. As with the add dialog, success
                // records tracking, and both outcomes close the dialog and restore the panel.
                if (editCategory.OkButton_Click(false, allCategory) == true)
                {
                    dialogEditOwner.DialogResult = true;
                    //track
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_ModifyCategory);
                    //Google Analytics
                    Dictionary<string, object> parameters = new() { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ModifyCategory } };
                    global_var.GA4tracker.trackEventAsync(parameters, TrackingClasses_GA4.EventName.OwnerCategory);
                    dialogEditOwner.Close();
                }
                else
                {
                    btn_Cancel.IsEnabled = true;
                    dialogEditOwner.Close();
                }
                allCategory.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogEditOwner.DialogResult = false;
                dialogEditOwner.Close();
                allCategory.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            dialogEditOwner.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogEditOwner.ShowDialog();
        }


        /// <summary>
        /// Inline rename box: Enter applies the rename through AddModifyCategoryToList and closes
        /// the panel only on success. Escape closes it without renaming.
        /// </summary>
        private void CategoryModifyName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (AddModifyCategoryToList() == true)
                {
                    BtnPanel.Visibility = Visibility.Visible;
                    CategoryModifyPanel.Visibility = Visibility.Collapsed;
                    allCategory.IsEnabled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                BtnPanel.Visibility = Visibility.Visible;
                CategoryModifyPanel.Visibility = Visibility.Collapsed;
                allCategory.IsEnabled = true;
            }
        }
        /// <summary>
        /// Reads the same flag as the add box, so the border reflects whichever box changed last.
        /// </summary>
        private void CategoryModifyName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (isCategoryNameValid)
            {
                Color Cl = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ModifyName.BorderBrush = new SolidColorBrush(Cl);
            }
            else
            {
                ModifyName.BorderBrush = Brushes.Red;
            }


        }
        private void CategoryModifyName_LostFocus(object sender, RoutedEventArgs e)
        {
            ModifyName.BorderBrush = Brushes.LightGray;
        }

        /// <summary>
        /// Uses the same forbidden characters as the add box, and the result overwrites the shared
        /// flag.
        /// </summary>
        private void CategoryModifyName_TextChanged(object sender, TextChangedEventArgs e)
        {
            Regex r = new(@"[\\/:*?""<>|]"); //检测特殊字符
            if (r.IsMatch(ModifyName.Text) == true)
            {
                ModifyName.BorderBrush = Brushes.Red;
                isCategoryNameValid = false;
            }
            else
            {
                Color c = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ModifyName.BorderBrush = new SolidColorBrush(c);
                isCategoryNameValid = true;
            }
        }
        /// <summary>
        /// Renames the selected category to the text of ModifyName across the category table, the
        /// shared query list, the data rows and allCategory. A selection is required, because
        /// SelectedItem is read at once. It returns false, with focus and selection back in the
        /// box, for empty text, a forbidden character or a name already listed.
        /// </summary>
        private bool AddModifyCategoryToList()
        {
            string selectItemCategory = allCategory.SelectedItem.ToString();
            List<string> modifiedCategoryList = new();
            List<string> modifiedDeviceList = new();
            List<string> modifiedURLList = new();

            string newItemCategory = ModifyName.Text;

            // Checks the text itself rather than the shared flag, which the add box may have
            // changed.
            if (newItemCategory == "" || Regex.IsMatch(newItemCategory, @"[\\/:*?""<>|]"))
            {
                ModifyName.Focus();
                ModifyName.SelectAll();
                return false;
            }
            // An unchanged name is also found here, so keeping the old name is refused with the
            // same warning.
            if (allCategory.Items.Contains(ModifyName.Text) == true)
            {
                DialogText dialog1 = new();
                dialog1.MsgText.Text = DockingApp.Resources.Resources.Msg_CategoryExist;
                ModernDialog dialogWarning = new()
                {
                    Title = DockingApp.Resources.Resources.strCategory,
                    Content = dialog1,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button ok = new()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                };
                dialogWarning.Buttons = new Button[] { ok };
                ok.Click += (ss, ee) =>
                {
                    dialogWarning.Close();
                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                ModifyName.Focus();
                ModifyName.SelectAll();
                return false;
            }
            else
            {

                // 更改DB
                string SQLCmd = "UPDATE " + global_var.CATEGORY_TABLE + " SET CATEGORY = '" + EscapeSqlText(newItemCategory) + "' WHERE CATEGORY = '" + EscapeSqlText(selectItemCategory) + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, SQLCmd);

                ComboBoxQueryItem QueryItem = new()
                {
                    ItemName = newItemCategory,
                    IsChecked = false
                };
                // The entry is replaced in place at the selected index plus one, which keeps the
                // shared list aligned with allCategory. The new item starts unchecked.
                global_var.totalCategoryQueryItemList[allCategory.SelectedIndex + 1] = QueryItem;



                // Uses the same LIKE pre-filter as delete; FindJoinedNameIndex then decides which
                // rows really change.
                SQLCmd = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE CATEGORY LIKE '%" + EscapeSqlText(selectItemCategory) + "%';";
                SQLiteDataReader DB_Result = DB.SQLiteCmdResultData(global_var.DB_Name, SQLCmd);
                while (DB_Result.Read())
                {
                    string originCategory = DB_Result["CATEGORY"].ToString();
                    // A stored value equal to the old name is that name alone.
                    if (originCategory == selectItemCategory)
                    {
                        originCategory = newItemCategory;
                    }
                    else
                    {
                        // Only the entry equal to the old name is changed in the joined value.
                        // "A, Work" renamed to "Job" becomes "A, Job".
                        int index = DatabaseMethod.FindJoinedNameIndex(originCategory, selectItemCategory);
                        if (index < 0)
                        {
                            continue;
                        }
                        // The name is swapped at its index and the separators are left as they
                        // are. In "A, Work, B", index 3 loses four characters and gets "Job"
                        // inserted, giving "A, Job, B".
                        originCategory = originCategory.Remove(index, selectItemCategory.Length).Insert(index, newItemCategory);
                    }
                    modifiedCategoryList.Add(originCategory);

                    modifiedDeviceList.Add(DB_Result["CAMERA"].ToString());
                    modifiedURLList.Add(DB_Result["URL"].ToString());
                }
                DB_Result.Close();

                // As in delete, rows are written back after the reader closes, keyed by URL and
                // CAMERA.
                for (int i = 0; i < modifiedCategoryList.Count; i++)
                {
                    SQLCmd = "UPDATE " + global_var.DATA_TABLE + " SET CATEGORY = '" + EscapeSqlText(modifiedCategoryList[i]) + "' WHERE URL = '" + EscapeSqlText(modifiedURLList[i]) + "' AND CAMERA = '" + EscapeSqlText(modifiedDeviceList[i]) + "';";
                    DB.SQLiteCmdExecution(global_var.DB_Name, SQLCmd);
                }

                // Replacing the entry keeps its position, so the list order and its alignment with
                // the shared list stay the same.
                allCategory.Items[allCategory.SelectedIndex] = newItemCategory;

                // Checks are cleared and the category query flag is turned off before the refresh,
                // as after a delete.
                for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                {
                    global_var.totalCategoryQueryItemList[i].IsChecked = false;
                }
                global_var.isCategoryQuery = false;
                if (FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy == false)
                {
                    FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
                }
                return true;
            }
        }

        /// <summary>
        /// Same outcome as pressing Enter in the inline rename box.
        /// </summary>
        private void BtnModifyCategory_Click(object sender, RoutedEventArgs e)
        {
            if (AddModifyCategoryToList() == true)
            {
                BtnPanel.Visibility = Visibility.Visible;
                CategoryModifyPanel.Visibility = Visibility.Collapsed;
                allCategory.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same as Escape: the rename panel closes and the name stays unchanged.
        /// </summary>
        private void BtnModifyCategoryCancel_Click(object sender, RoutedEventArgs e)
        {
            BtnPanel.Visibility = Visibility.Visible;
            CategoryModifyPanel.Visibility = Visibility.Collapsed;
            allCategory.IsEnabled = true;
        }

        /// <summary>
        /// With a selection all three buttons work; with none, only Add does. DisableAllBtn resets
        /// all three first, then one of the enable paths repaints them.
        /// </summary>
        private void allCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisableAllBtn();
            if (allCategory.SelectedIndex >= 0)
            {
                EnableAllBtn(true);
            }
            else
            {
                EnableAllBtn(false);
            }
        }

        #endregion
        #region Function
        /// <summary>
        /// Disables all three buttons and paints their text in the colour from the hex string, the
        /// same one used for disabled buttons in EnableAllBtn.
        /// </summary>
        private void DisableAllBtn()
        {
            BtnAdd.IsEnabled = false;
            Color Cl = (Color)ColorConverter.ConvertFromString("#ceced2");
            BtnAdd.Foreground = new SolidColorBrush(Cl);
            BtnDelete.IsEnabled = false;
            BtnDelete.Foreground = new SolidColorBrush(Cl);
            BtnModify.IsEnabled = false;
            BtnModify.Foreground = new SolidColorBrush(Cl);
        }
        /// <summary>
        /// True enables all three buttons with white text. False enables only Add and keeps Delete
        /// and Modify disabled in the disabled colour.
        /// </summary>
        private void EnableAllBtn(bool isAll)
        {
            if (isAll)
            {
                BtnAdd.IsEnabled = true;
                BtnAdd.Foreground = Brushes.White;
                BtnDelete.IsEnabled = true;
                BtnDelete.Foreground = Brushes.White;
                BtnModify.IsEnabled = true;
                BtnModify.Foreground = Brushes.White;
            }
            else
            {
                BtnAdd.IsEnabled = true;
                BtnAdd.Foreground = Brushes.White;
                Color Cl = (Color)ColorConverter.ConvertFromString("#ceced2");
                BtnDelete.IsEnabled = false;
                BtnDelete.Foreground = new SolidColorBrush(Cl);
                BtnModify.IsEnabled = false;
                BtnModify.Foreground = new SolidColorBrush(Cl);
            }
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: Kid's
        /// becomes Kid''s. A null value returns null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value?.Replace("'", "''");
        }
        #endregion

    }
}
