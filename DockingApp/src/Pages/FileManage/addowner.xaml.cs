/*
 * Manages the list of owner names in the allOwner list box and keeps three stores in step: the
 * owner table in the SQLite database, the shared global_var.totalOwnerQueryItemList used for owner
 * queries, and the AgentID column of the data table, which holds one or more owner names joined by
 * a two-character separator. The constructor fills the list box from the owner table. Adding,
 * renaming and deleting go through modal ModernDialog windows or the inline input panels and their
 * key and button handlers. Renames and deletions rewrite each affected AgentID, clear every owner
 * query check mark and start the shared refresh worker. The add and rename text boxes share one
 * validity flag, which their TextChanged handlers set and the focus handlers and add and rename
 * routines read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;
using DriveProBody;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using DockingApp.BackUpProc;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// addowner.xaml 的互動邏輯
    /// </summary>
    public partial class AddOwner : UserControl
    {
        // Database
        DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// Shared by the add box (ownerName) and the rename box (ModifyName), and set by whichever
        /// TextChanged handler ran last. It is true when the text has none of the characters the
        /// name filter rejects. It starts true so an untouched, empty box is not drawn red.
        /// </summary>
        bool isOwnerNameValid = true;
        public AddOwner()
        {
            InitializeComponent();
            // Greys all three buttons before the database read. The call at the end of the
            // constructor then leaves only Add enabled, because nothing is selected yet.
            DisableAllBtn();

            // 將Owner添加到ListBox
            string q = "SELECT * FROM " + global_var.OWNER_TABLE + ";";
            // Each row's OWNER column becomes one string item, in the order the query returns the
            // rows. These strings are what the Contains checks in the add and rename routines
            // compare against.
            SQLiteDataReader res_CTL = DB.SQLiteCmdResultData(DockingApp.global_var.DB_Name, q);
            allOwner.Items.Clear();
            while (res_CTL.Read())
            {
                allOwner.Items.Add(res_CTL["OWNER"].ToString());
            }
            res_CTL.Close();

            EnableAllBtn(false);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL string
        /// literal. For example, it's becomes it''s. A null value is returned unchanged. Every
        /// statement in this class that embeds typed text or row values passes it through here.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Opens the owner dialog in add mode. While the dialog is up, the list box is locked and
        /// its selection cleared. DialogOwner.OkButton_Click, called with true, decides whether an
        /// owner is really added. Its boolean result only chooses between reporting the add to both
        /// trackers and simply closing.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            allOwner.IsEnabled = false;
            allOwner.SelectedIndex = -1;
            ownerName.Focus();

            DialogOwner ownerCategory = new DialogOwner();
            ModernDialog dialogEditOwnerCategory = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strAddOwner,
                Content = ownerCategory,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_OK = new Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            btn_OK.Click += (ss, ee) =>
            {
                // Both buttons are disabled before OkButton_Click runs, so a second click cannot
                // run it again in the meantime.
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                if (ownerCategory.OkButton_Click(true, allOwner))
                {
                    dialogEditOwnerCategory.DialogResult = true;
                    //tracker
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_AddOwner);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                                                               {
                                                                   { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.AddOwner }
                                                               }, TrackingClasses_GA4.EventName.OwnerCategory);
                    dialogEditOwnerCategory.Close();  
                }
                else
                {
                    // On a false result the dialog still closes. In both branches the list box and
                    // the button panel are restored afterwards.
                    btn_Cancel.IsEnabled = true;
                    dialogEditOwnerCategory.Close();
                }
                allOwner.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogEditOwnerCategory.DialogResult = false;
                dialogEditOwnerCategory.Close();
                allOwner.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            dialogEditOwnerCategory.Buttons = new Button[] { btn_OK, btn_Cancel };
            // ShowDialog blocks until one of the two click handlers closes the dialog.
            dialogEditOwnerCategory.ShowDialog();
        }

        /// <summary>
        /// Inline add panel. Enter tries to add the typed name and hides the panel only when
        /// AddOneOwnerToList returns true, so an empty or duplicate name keeps the panel open for
        /// correction. Escape hides the panel without adding and without clearing the text.
        /// </summary>
        private void OwnerName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (AddOneOwnerToList())
                {
                    BtnPanel.Visibility = Visibility.Visible;
                    OwnerInputPanel.Visibility = Visibility.Collapsed;
                    allOwner.IsEnabled = true;
                }                
            }
            else if (e.Key == Key.Escape)
            {
                BtnPanel.Visibility = Visibility.Visible;
                OwnerInputPanel.Visibility = Visibility.Collapsed;
                allOwner.IsEnabled = true;
            }
        }

        private void OwnerName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The border colour follows the shared validity flag, so a name left invalid shows red
            // again when the box regains focus.
            if (isOwnerNameValid)
            {
                Color color = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ownerName.BorderBrush = new SolidColorBrush(color);
            }
            else
                ownerName.BorderBrush = Brushes.Red;
        }

        private void OwnerName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus always returns the border to light grey, whatever the validity.
            ownerName.BorderBrush = Brushes.LightGray;
        }

        private void OwnerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The character class rejects \ / : * ? " < > and |. A single one anywhere in the text
            // turns the border red and clears the shared flag. For example, a:b is invalid and a-b
            // is valid.
            string filter = "[\\\\/:*?\"<>|]";
            Regex rule = new Regex(filter);

            if (rule.IsMatch(ownerName.Text))
            {
                ownerName.BorderBrush = Brushes.Red;
                isOwnerNameValid = false;
            }
            else
            {
                Color color = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ownerName.BorderBrush = new SolidColorBrush(color);
                isOwnerNameValid = true;
            }
        }

        /// <summary>
        /// Adds the name typed in ownerName to the owner table, the shared query list and the list
        /// box, in that order. An empty name, or one already in the list box (an exact,
        /// case-sensitive string match), shows a warning and returns false with nothing changed.
        /// After a successful add the text box is cleared and true is returned.
        /// </summary>
        private bool AddOneOwnerToList()
        {
            if (isOwnerNameValid)
            {
                if (ownerName.Text == "")
                {
                    DialogText notice = new DialogText();
                    notice.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerEmpty;
                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strOwner,
                        Content = notice,
                        SizeToContent = SizeToContent.WidthAndHeight,
                    };
                    Button btn_OK = new Button()
                    {
                        Content = DockingApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { btn_OK };

                    btn_OK.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    // Making the hosting window the owner keeps the warning in front of it while
                    // it is shown.
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();
                    return false;
                }

                if (allOwner.Items.Contains(ownerName.Text))
                {
                    DialogText notice = new DialogText();
                    notice.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerExist;
                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strOwner,
                        Content = notice,
                        SizeToContent = SizeToContent.WidthAndHeight,
                    };
                    Button btn_OK = new Button()
                    {
                        Content = DockingApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { btn_OK };

                    btn_OK.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();

                    // After a duplicate, the rejected text is selected so the next keystroke
                    // replaces it.
                    ownerName.Focus();
                    ownerName.SelectAll();
                    return false;
                }
                else
                {
                    // DB
                    string insertInfo = "INSERT INTO " + global_var.OWNER_TABLE + " (OWNER) VALUES ('" + EscapeSql(ownerName.Text) + "');";
                    // The new row is inserted before any in-memory list changes. The inserted
                    // value passes through EscapeSql, so a quote in the name is stored as typed.
                    DB.SQLiteCmdExecution(DockingApp.global_var.DB_Name, insertInfo);                    

                    // Owner combobox
                    ComboBoxQueryItem item = new ComboBoxQueryItem()
                    {
                        ItemName = ownerName.Text,
                        IsChecked = false
                    };
                    // Appended at the end, matching the list box item added below. Delete and
                    // rename both rely on list box index i matching query list entry i + 1.
                    global_var.totalOwnerQueryItemList.Add(item);

                    allOwner.Items.Add(ownerName.Text);
                    // Clearing the box fires TextChanged, which finds no rejected character and
                    // sets the shared flag back to true.
                    ownerName.Text = "";
                }
            }
            return true;
        }

        /// <summary>
        /// Button counterpart of Enter in the add box. The panel closes only when the add succeeds.
        /// </summary>
        private void BtnAddOwner_Click(object sender, EventArgs e)
        {
            if (AddOneOwnerToList())
            {
                BtnPanel.Visibility = Visibility.Visible;
                OwnerInputPanel.Visibility = Visibility.Collapsed;
                allOwner.IsEnabled = true;
            }            
        }

        private void BtnAddOwnerCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hides the add panel without touching the database or the lists. The typed text stays
            // in the box.
            BtnPanel.Visibility = Visibility.Visible;
            OwnerInputPanel.Visibility = Visibility.Collapsed;
            allOwner.IsEnabled = true;
        }

        /// <summary>
        /// Deletes the selected owner after a confirmation dialog. Nothing happens without a
        /// selection or if the user picks Cancel. Confirming removes the owner's row and its query
        /// list entry, strips the name from every AgentID that holds it as a whole name, removes
        /// the list box item, resets owner queries and refreshes the data view.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (allOwner.SelectedIndex == -1)
                return;
            string selectItemOwner = allOwner.SelectedItem.ToString();
            List<string> deletedOwnerList = new List<string>();
            List<string> deletedDeviceList = new List<string>();
            List<string> deletedURLList = new List<string>();

            DialogText notice = new DialogText();
            notice.MsgText.Text = DockingApp.Resources.Resources.Msg_Delete;
            ModernDialog dialogDelete = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strDeleteOwner,
                Content = notice,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_Yes = new Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_No = new Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            dialogDelete.Buttons = new Button[] { btn_Yes, btn_No };

            btn_No.Click += (ss, ee) =>
            {
                dialogDelete.Close();
            };

            btn_Yes.Click += (ss, ee) =>
            {
                // The dialog closes first. The rest of the handler still runs, with
                // selectItemOwner and allOwner.SelectedIndex still describing the confirmed owner.
                dialogDelete.Close();
                //DB------------------------------------------------                
                // remove from Owner Table
                string deleteInfo = "DELETE FROM "  + global_var.OWNER_TABLE + " WHERE OWNER = '" + EscapeSql(selectItemOwner) + "'";
                // Removes the owner's row. The next step removes the query list entry at position
                // SelectedIndex + 1. It must run while the list box selection still exists, before
                // the item itself is removed further down.
                DB.SQLiteCmdExecution(DockingApp.global_var.DB_Name, deleteInfo);

                // remove from CheckBox
                global_var.totalOwnerQueryItemList.RemoveAt(allOwner.SelectedIndex + 1);

                // remove from Data Table
                string query = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE AgentID LIKE '%"
                                                                   + EscapeSql(selectItemOwner) + "%';";
                // LIKE '%name%' returns every row whose AgentID contains the name as a substring,
                // including rows where it is only part of a longer owner name. FindJoinedNameIndex
                // below narrows these to whole names.
                SQLiteDataReader res_CTL = DB.SQLiteCmdResultData(DockingApp.global_var.DB_Name, query);

                while (res_CTL.Read())
                {
                    string newAgentID = res_CTL["AgentID"].ToString();
                    // When the AgentID is exactly this owner's name, the owner is the whole
                    // AgentID, and the recording is left with no owner (an empty
                    // string).
                    if (newAgentID == selectItemOwner)
                    {
                        newAgentID = "";
                    }
                    else
                    {
                        // A negative index means the name only appears inside another owner's
                        // name. Such rows are skipped, so they are neither collected nor updated.
                        int index = DatabaseMethod.FindJoinedNameIndex(newAgentID, selectItemOwner);
                        if (index < 0)
                            continue;
                        // When the name is the last entry, it is removed together with the two
                        // separator characters before it. Example: an AgentID of length 10 with an
                        // owner of length 3 at index 7 gives 7 + 3 = 10, so Remove(5, 5) drops
                        // positions 5 through 9.
                        if ((index + selectItemOwner.Length) == newAgentID.Length)
                        {
                            newAgentID = newAgentID.Remove(index - 2, selectItemOwner.Length + 2);
                        }
                        else
                        {
                            // Otherwise the owner and the two characters after it are removed, so
                            // the next owner moves to its place. Example: an owner of length 3 at
                            // index 0 gives Remove(0, 5). This relies on FindJoinedNameIndex finding the
                            // first whole occurrence of the name.
                            newAgentID = newAgentID.Remove(index, selectItemOwner.Length + 2);
                        }
                    }

                    // The three lists stay parallel. Entry i of each describes one row, later
                    // identified by its URL and Camera values.
                    deletedOwnerList.Add(newAgentID);
                    deletedDeviceList.Add(res_CTL["Camera"].ToString());
                    deletedURLList.Add(res_CTL["URL"].ToString());
                }
                // The updates run only after the reader is closed, working from the collected
                // lists.
                res_CTL.Close();

                for (int i = 0; i < deletedOwnerList.Count; i++)
                {
                    // Each row is matched by its URL and Camera pair, so every row sharing that
                    // pair receives the same new AgentID.
                    deleteInfo = "UPDATE " + global_var.DATA_TABLE + " SET AgentID = '" + EscapeSql(deletedOwnerList[i]) + "'"
                                                                   + " WHERE URL = '" + EscapeSql(deletedURLList[i]) + "'"
                                                                   + " AND Camera = '" + EscapeSql(deletedDeviceList[i]) + "';";
                    DB.SQLiteCmdExecution(DockingApp.global_var.DB_Name, deleteInfo);
                }
                //--------------------------------------------------
                allOwner.Items.Remove(allOwner.SelectedItem);
                //Reset check state
                for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                {
                    // Every entry is unchecked and isOwnerQuery is set to false, which turns off
                    // any owner filter, including one on the deleted owner.
                    global_var.totalOwnerQueryItemList[i].IsChecked = false;
                }
                global_var.isOwnerQuery = false;
                // refresh data table
                if (!FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
                {
                    // The refresh starts only when the worker is idle. If it is already running,
                    // no second run is queued.
                    FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
                }
                //tracker
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_DeleteOwner);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                                                               {
                                                                   { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.DeleteOwner }
                                                               }, TrackingClasses_GA4.EventName.OwnerCategory);
            };

            // The confirmation dialog is modal. All deletion work happens inside the Yes handler
            // above.
            dialogDelete.ShowDialog();
        }

        /// <summary>
        /// Opens the owner dialog in edit mode, prefilled with the selected name in both the
        /// dialog's OwnerBox and the inline ModifyName box. Without a selection it does nothing.
        /// The button panel is hidden and the list locked until OK or Cancel restores them.
        /// DialogOwner.OkButton_Click, called with false, decides whether the rename happens.
        /// </summary>
        private void BtnModify_Click(object sender, EventArgs e)
        {
            if (allOwner.SelectedIndex == -1)
                return;

            BtnPanel.Visibility = Visibility.Collapsed;
            allOwner.IsEnabled = false;
            string tmp = allOwner.SelectedItem.ToString();
            ModifyName.Text = tmp;
            ModifyName.Focus();

            DialogOwner ownerCategory = new DialogOwner();
            ModernDialog dialogEditOwner = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strEdit,
                Content = ownerCategory,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_OK = new Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            ownerCategory.OwnerBox.Text = tmp;

            btn_OK.Click += (ss, ee) =>
            {
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                // As in the add dialog, the result only chooses between tracking the rename and
                // simply closing. The panel and list box are restored either way.
                if (ownerCategory.OkButton_Click(false, allOwner))
                {
                    dialogEditOwner.DialogResult = true;
                    //tracker
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_ModifyOwner);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                                                               {
                                                                   { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ModifyOwner }
                                                               }, TrackingClasses_GA4.EventName.OwnerCategory);
                    dialogEditOwner.Close();
                }
                else
                {
                    btn_Cancel.IsEnabled = true;
                    dialogEditOwner.Close();
                }
                allOwner.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogEditOwner.DialogResult = false;
                dialogEditOwner.Close();
                allOwner.IsEnabled = true;
                BtnPanel.Visibility = Visibility.Visible;
            };

            dialogEditOwner.Buttons = new Button[] { btn_OK, btn_Cancel};
            dialogEditOwner.ShowDialog();
        }

        /// <summary>
        /// Inline rename panel. Enter calls AddModifyOwnerToList and hides the panel only on
        /// success. Escape hides it with no change.
        /// </summary>
        private void OwnerModifyName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (AddModifyOwnerToList())
                {
                    BtnPanel.Visibility = Visibility.Visible;
                    OwnerModifyPanel.Visibility = Visibility.Collapsed;
                    allOwner.IsEnabled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                BtnPanel.Visibility = Visibility.Visible;
                OwnerModifyPanel.Visibility = Visibility.Collapsed;
                allOwner.IsEnabled = true;
            }
        }

        private void OwnerModifyName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same colouring rule as the add box, reading the same shared flag.
            if (isOwnerNameValid)
            {
                Color color = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ModifyName.BorderBrush = new SolidColorBrush(color);
            }
            else
                ModifyName.BorderBrush = Brushes.Red;
        }

        private void OwnerModifyName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus always resets the rename box border to light grey.
            ModifyName.BorderBrush = Brushes.LightGray;
        }

        private void OwnerModifyName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same filter as the add box, and it writes the same shared flag, so typing in either
            // box changes what the other box's routine sees.
            string filter = "[\\\\/:*?\"<>|]";
            Regex rule = new Regex(filter);

            if (rule.IsMatch(ModifyName.Text))
            {
                ModifyName.BorderBrush = Brushes.Red;
                isOwnerNameValid = false;
            }
            else
            {
                Color color = (Color)ColorConverter.ConvertFromString("#FF1BA1E2");
                ModifyName.BorderBrush = new SolidColorBrush(color);
                isOwnerNameValid = true;
            }
        }

        /// <summary>
        /// Renames the selected owner to the text in ModifyName across the owner table, the query
        /// list, every AgentID holding it as a whole name, and the list box. It needs a selection,
        /// because SelectedItem is read first. An invalid or empty name only refocuses the box and
        /// returns false. A name already in the list shows a warning and returns false, which also
        /// happens for an unchanged name, because the old name is still in the list.
        /// </summary>
        private bool AddModifyOwnerToList()
        {
            // Data Table needed variables
            string selectItemOwner = allOwner.SelectedItem.ToString();
            List<string> deletedOwnerList = new List<string>();
            List<string> deletedDeviceList = new List<string>();
            List<string> deletedURLList = new List<string>();

            // User inputs
            string modifyOwnerName = ModifyName.Text;
            // Writes the old and new names to the console output.
            Console.WriteLine("selectItemOwner = {0}, modifyOwnerName = {1}", selectItemOwner, modifyOwnerName);

            if (!isOwnerNameValid || modifyOwnerName == "")
            {
                ModifyName.Focus();
                ModifyName.SelectAll();
                return false;
            }

            if (allOwner.Items.Contains(ModifyName.Text))
            {
                DialogText notice = new DialogText();
                notice.MsgText.Text = DockingApp.Resources.Resources.Msg_OwnerExist;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strOwner,
                    Content = notice,
                    SizeToContent = SizeToContent.WidthAndHeight,
                };
                Button btn_OK = new Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                };
                dialogWarning.Buttons = new Button[] { btn_OK };

                btn_OK.Click += (ss, ee) =>
                {
                    dialogWarning.Close();
                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();

                ModifyName.Focus();
                ModifyName.SelectAll();
                return false;
            }else
            {
                // DB ------------------------------------
                // Ower Table update
                string deleteInfo = "UPDATE " + global_var.OWNER_TABLE + " SET OWNER = '" + EscapeSql(modifyOwnerName) + "'" + " WHERE OWNER = '" + EscapeSql(selectItemOwner) + "'";
                // Updates the owner table row in place by matching the old name.
                DB.SQLiteCmdExecution(DockingApp.global_var.DB_Name, deleteInfo);

                // Owner combobox update
                ComboBoxQueryItem item = new ComboBoxQueryItem()
                {
                    ItemName = modifyOwnerName,
                    IsChecked = false
                };
                // Replaces the query list entry at SelectedIndex + 1 with a new, unchecked item
                // carrying the new name, keeping its position in step with the list box.
                global_var.totalOwnerQueryItemList[allOwner.SelectedIndex + 1] = item;

                // data table update
                string query = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE AgentID LIKE '%" + EscapeSql(selectItemOwner) + "%';";
                // Same substring pre-filter as in delete. FindJoinedNameIndex below keeps only
                // whole-name matches.
                SQLiteDataReader res_CTL = DB.SQLiteCmdResultData(DockingApp.global_var.DB_Name, query);

                while (res_CTL.Read())
                {
                    string newAgentID = res_CTL["AgentID"].ToString();
                    // Same rule as in delete: an AgentID equal to the old name means the old owner
                    // is the only one, so the new name replaces the whole value.
                    if (newAgentID == selectItemOwner)
                    { // if old owner is the only owner
                        newAgentID = modifyOwnerName;
                    }
                    else
                    {
                        // Only the entry equal to the old name is replaced, so owners whose names
                        // merely contain the old name keep theirs.
                        int index = DatabaseMethod.FindJoinedNameIndex(newAgentID, selectItemOwner);
                        // Rows where the old name is only part of another name are skipped and
                        // left unchanged.
                        if (index < 0)
                            continue;
                        // Splices the new name in at the found position, leaving separators and
                        // the other owners untouched. Example: an old name of length 3 at index 5
                        // and a new name of length 4 give Remove(5, 3) and then Insert(5, new
                        // name), so the AgentID grows by one character.
                        newAgentID = newAgentID.Remove(index, selectItemOwner.Length).Insert(index, modifyOwnerName);
                    }

                    deletedOwnerList.Add(newAgentID);
                    deletedDeviceList.Add(res_CTL["CAMERA"].ToString());
                    deletedURLList.Add(res_CTL["URL"].ToString());
                }
                res_CTL.Close();

                for (int i = 0; i < deletedOwnerList.Count; i++)
                {
                    // Each collected row is written back, matched by its URL and CAMERA pair,
                    // after the reader has been closed.
                    deleteInfo = "UPDATE " + global_var.DATA_TABLE + " SET AgentID = '" + EscapeSql(deletedOwnerList[i]) + "'"
                                                                   + " WHERE URL = '" + EscapeSql(deletedURLList[i]) + "'"
                                                                   + " AND CAMERA = '" + EscapeSql(deletedDeviceList[i]) + "';";
                    DB.SQLiteCmdExecution(DockingApp.global_var.DB_Name, deleteInfo);
                }
                //----------------------------------------
                allOwner.Items[allOwner.SelectedIndex] = modifyOwnerName;
                //Reset check state
                for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                {
                    // All owner query check marks are cleared and the owner filter is switched
                    // off, as after a delete.
                    global_var.totalOwnerQueryItemList[i].IsChecked = false;
                }
                global_var.isOwnerQuery = false;
                // refresh data table
                if (!FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
                {
                    FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
                }
                // Returned only after every store has been updated and the refresh has been
                // started or found running.
                return true;
            }

        }

        /// <summary>
        /// Button counterpart of Enter in the rename box. The panel closes only on success.
        /// </summary>
        private void BtnModifyOwner_Click(object sender, RoutedEventArgs e)
        {
            if (AddModifyOwnerToList())
            {
                BtnPanel.Visibility = Visibility.Visible;
                OwnerModifyPanel.Visibility = Visibility.Collapsed;
                allOwner.IsEnabled = true;
            }
        }

        private void BtnModifyOwnerCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hides the rename panel without changing anything.
            BtnPanel.Visibility = Visibility.Visible;
            OwnerModifyPanel.Visibility = Visibility.Collapsed;
            allOwner.IsEnabled = true;
        }

        /// <summary>
        /// Recomputes the button state on every selection change. It disables all three buttons
        /// first, then enables only Add when nothing is selected (index below zero), or all three
        /// when an owner is selected.
        /// </summary>
        private void allOwner_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisableAllBtn();
            if (allOwner.SelectedIndex < 0)
            {
                EnableAllBtn(false);
            }
            else
            {
                EnableAllBtn(true);
            }
        }

        /// <summary>
        /// Disables Add, Delete and Modify and greys their text with #ceced2.
        /// </summary>
        private void DisableAllBtn()
        {
            BtnAdd.IsEnabled = false;
            Color color = (Color)ColorConverter.ConvertFromString("#ceced2");
            BtnAdd.Foreground = new SolidColorBrush(color);

            BtnDelete.IsEnabled = false;
            BtnDelete.Foreground = new SolidColorBrush(color);

            BtnModify.IsEnabled = false;
            BtnModify.Foreground = new SolidColorBrush(color);
        }

        /// <summary>
        /// True enables all three buttons with white text. False enables only Add and greys Delete
        /// and Modify, the state used whenever no owner is selected.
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

                Color color = (Color)ColorConverter.ConvertFromString("#ceced2");

                BtnDelete.IsEnabled = false;
                BtnDelete.Foreground = new SolidColorBrush(color);

                BtnModify.IsEnabled = false;
                BtnModify.Foreground = new SolidColorBrush(color);
            }
        }
    }
}
