/*
 * Builds the main window in code, with the DesktopManager's own TreeNode in a TreeView on the left
 * and a column of controls on the right that call into the manager. The tree is never rebuilt
 * here, because its nodes are the manager's nodes, so the manager's changes to them show at once.
 * AddButton stacks each control 30 pixels below the last through the shared buttonTop, so the
 * order of calls in the constructor is the order on screen. Renames go through the label-edit
 * events, which always cancel the edit and leave the node text to the desktop.
 */
using System;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Main window: the desktops in a TreeView, with the buttons that create, remove and
    /// switch them and open the multiview and the mini preview.
    /// </summary>
    public class ConfigurationForm : Form {
        private DesktopManager desk_manager;
        private TreeView treeView;
        private TextBox nameBox;
        /// <summary>
        /// Next free y in the right-hand column: it starts at 10, and the name box and each button
        /// add 30.
        /// </summary>
        private int buttonTop = 10;

        /// <summary>
        /// The desktop node selected in the TreeView, or null.
        /// </summary>
        private string SelectedDesktop {
            get {
                TreeNode node = treeView.SelectedNode;
                // Only nodes with a parent are desktops, so the root yields null and Remove and
                // Switch then do nothing.
                return node != null && node.Parent != null ? node.Text : null;
            }
        }

        private void AddButton(string text, EventHandler click) {
            Button button = new Button();
            button.Text = text;
            // x 220 puts the column 10 pixels right of the 200-wide tree at x 10, and width 160
            // ends it at 380 of the 390-pixel client width.
            button.SetBounds(220, buttonTop, 160, 25);
            button.Click += click;
            this.Controls.Add(button);
            buttonTop += 30;
        }

        private void create_Click(object sender, EventArgs e) {
            // CreateDesktop returns false for a name already taken; the box then keeps the text so
            // it can be corrected.
            if (!desk_manager.CreateDesktop(nameBox.Text)) {
                MessageBox.Show("The name \"" + nameBox.Text + "\" is already in use.");
                return;
            }
            // Expanding makes the new desktop node visible under the root.
            treeView.ExpandAll();
            nameBox.Text = "";
        }

        private void remove_Click(object sender, EventArgs e) {
            if (SelectedDesktop != null) {
                desk_manager.RemoveDesktop(SelectedDesktop);
            }
        }

        private void switch_Click(object sender, EventArgs e) {
            if (SelectedDesktop != null) {
                desk_manager.SetActiveDesktop(SelectedDesktop);
            }
        }

        private void treeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
            // Only desktop nodes are renamed, not the root.
            e.CancelEdit = e.Node.Parent == null;
        }

        private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            // A null Label means the edit ended without a change, so nothing is renamed.
            if (e.Label != null) {
                desk_manager.RenameDesktop(e.Node.Text, e.Label);
            }
            // The desktop sets its node's text when the rename is taken; a refused name is undone.
            e.CancelEdit = true;
        }

        public ConfigurationForm(DesktopManager desk_manager) {
            this.desk_manager = desk_manager;
            this.Text = "LorneLin";
            this.ClientSize = new System.Drawing.Size(390, 330);

            treeView = new TreeView();
            treeView.SetBounds(10, 10, 200, 310);
            treeView.LabelEdit = true;
            treeView.HideSelection = false;
            treeView.Nodes.Add(desk_manager.TreeNode);
            treeView.ExpandAll();
            treeView.BeforeLabelEdit += new NodeLabelEditEventHandler(treeView_BeforeLabelEdit);
            treeView.AfterLabelEdit += new NodeLabelEditEventHandler(treeView_AfterLabelEdit);
            this.Controls.Add(treeView);

            nameBox = new TextBox();
            nameBox.SetBounds(220, buttonTop, 160, 25);
            this.Controls.Add(nameBox);
            buttonTop += 30;

            AddButton("Create desktop", new EventHandler(create_Click));
            AddButton("Remove desktop", new EventHandler(remove_Click));
            AddButton("Switch to desktop", new EventHandler(switch_Click));

            foreach (MultiviewMode mode in Enum.GetValues(typeof(MultiviewMode))) {
                // Each delegate captures formMode, a new variable on every pass, so each button
                // opens its own mode whatever the scope of the foreach variable.
                MultiviewMode formMode = mode;
                // ShowDialog is modal, so this window waits until the multiview closes.
                AddButton("Multiview: " + mode, delegate { new MultiviewForm(desk_manager, formMode).ShowDialog(); });
            }

            AddButton("Mini preview", delegate {
                // Toggles the form; showing it runs MiniPreviewForm.OnVisibleChanged, which
                // rebuilds the thumbnails.
                desk_manager.MiniPreviewForm.Visible = !desk_manager.MiniPreviewForm.Visible;
            });
            AddButton("Show all windows", delegate { desk_manager.ShowAllWindows(); });
        }
    }
}
