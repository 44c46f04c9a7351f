/*
 * Hosts a PnPEditableMenuItem in a tool strip and re-raises its command as MenuItemCommand. When
 * the hosted control raises its command event, the parent strip is hidden first, and then
 * subscribers get the command text. ToolStripControlHost calls the subscribe and unsubscribe
 * overrides, which attach and detach that forwarding.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Abstract: ラベルとコマンドを編集できるツールストリップ
    /// </summary>
    internal class PnPEditableToolStrip : ToolStripControlHost
    {
        /// <summary>
        /// 依頼変更コマンドイベントハンドラデリゲート
        /// </summary>
        /// <param name="commandString"></param>
        public delegate void MenuItemCommandHandler( string commandString );
        /// <summary>
        /// 依頼変更コマンドイベント
        /// </summary>
        public event MenuItemCommandHandler MenuItemCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PnPEditableToolStrip()
            : base( new PnPEditableMenuItem() ) 
        { 
        }

        /// <summary>
        /// ツールメニューアイテム
        /// </summary>
        public PnPEditableMenuItem MenuItem
        {
            // The constructor always hosts a PnPEditableMenuItem, so this cast returns that
            // control; the as-cast would give null only if Control held some other type.
            get { return this.Control as PnPEditableMenuItem; }
        }

        /// <summary>
        /// ラベルテキスト
        /// </summary>
        public string LabelText
        {
            // Delegates to the hosted control's label text, so both always show the same value.
            get { return MenuItem.LabelText; }
            set { MenuItem.LabelText = value; }
        }

        /// <summary>
        /// コマンドテキスト
        /// </summary>
        public string CommandText
        {
            // Delegates to the hosted control's text box, and this text is what the command event
            // passes on.
            get { return MenuItem.CommandText; }
            set { MenuItem.CommandText = value; }
        }

        /// <summary>
        /// テキストボックスの幅
        /// </summary>
        public int TextBoxWidth
        {
            // Read-only; the width comes from the hosted text box's layout.
            get { return MenuItem.TextBox.Width; }
        }

        /// <summary>
        /// コントロールイベントを購読する
        /// </summary>
        /// <param name="c"></param>
        protected override void OnSubscribeControlEvents( Control c )
        {
            // Calls the base first so its standard control events are hooked as well, then routes
            // the item's command event to OnMenuItemCommand.
            base.OnSubscribeControlEvents( c );

            // Add the event.
            MenuItem.EditableMenuItemCommandEvent += new PnPEditableMenuItem.EditableMenuItemCommandEventHandler( OnMenuItemCommand );
        }

        /// <summary>
        /// コントロールの購読を解除する
        /// </summary>
        /// <param name="c"></param>
        protected override void OnUnsubscribeControlEvents( Control c )
        {

            // Removing with a new delegate instance works because delegates compare equal when
            // their target and method match.
            base.OnUnsubscribeControlEvents( c );

            // Remove the event.
            MenuItem.EditableMenuItemCommandEvent -= new PnPEditableMenuItem.EditableMenuItemCommandEventHandler( OnMenuItemCommand );
        }

        /// <summary>
        /// メニューアイテムコマンド処理
        /// </summary>
        /// <param name="commandString"></param>
        private void OnMenuItemCommand( string commandString )
        {
            // The parent is hidden before subscribers run, so the strip is closed even if a
            // handler throws.
            if ( null != this.Parent )
            {
                this.Parent.Hide();
            }

            // MenuItemCommand is raised only when a subscriber is attached.
            if ( MenuItemCommand != null )
            {
                MenuItemCommand( commandString );
            }
        }
    }
}
