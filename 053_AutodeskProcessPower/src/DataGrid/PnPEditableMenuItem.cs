/*
 * Pairs a label with an editable text box for use as a menu entry. Clicking the label, or pressing
 * Enter in the box, raises EditableMenuItemCommandEvent with the box's current text. When the box
 * loses focus and focus has left the parent container as well, that parent is hidden.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Abstract: ラベルとコマンドを編集できるコントロール
    /// </summary>
    public partial class PnPEditableMenuItem : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PnPEditableMenuItem()
        {
            // Creates m_label and m_textBox; the properties below read them directly, so they must
            // not be used before this runs.
            InitializeComponent();
        }

        /// <summary>
        /// ラベル
        /// </summary>
        public Label Label
        {
            get { return m_label; }
        }

        /// <summary>
        /// テキストボックス
        /// </summary>
        public TextBox TextBox
        {
            get { return m_textBox; }
        }

        /// <summary>
        /// ラベルテキスト
        /// </summary>
        public string LabelText
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        /// <summary>
        /// コマンドテキスト
        /// </summary>
        public string CommandText
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        /// <summary>
        /// ラベルクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_label_MouseClick( object sender, MouseEventArgs e )
        {
            // The event may have no subscribers, so it is raised only when one is attached.
            if ( EditableMenuItemCommandEvent != null )
            {
                EditableMenuItemCommandEvent( m_textBox.Text );
            }
        }

        /// <summary>
        /// キープレス処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_textBox_KeyPress( object sender, KeyPressEventArgs e )
        {
            // '\r' is the character that the Enter key produces; every other key is left to the
            // text box.
            if ( '\r' == e.KeyChar &&
                EditableMenuItemCommandEvent != null )
            {
                EditableMenuItemCommandEvent( m_textBox.Text );
            }
        }

        /// <summary>
        /// ロストフォーカス処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_textBox_LostFocus( object sender, EventArgs e )
        {
            // A control with no parent is left as is.
            if ( null != Parent )
            {
                // If focus only moved to another control inside the same parent, nothing is
                // hidden.
                if ( !Parent.ContainsFocus )
                {
                    Parent.Hide();
                }
            }
        }

        /// <summary>
        /// The handler receives the text box's text, whatever the parameter is called.
        /// </summary>
        public delegate void EditableMenuItemCommandEventHandler( string filterString );
        /// <summary>
        /// コマンドイベント
        /// </summary>
        public event EditableMenuItemCommandEventHandler EditableMenuItemCommandEvent;

        /// <summary>
        /// ロストフォーカスイベントハンドラデリゲート
        /// </summary>
        /// <param name="e"></param>
        public delegate void EditableMenuItemLostFocusEventHandler( EventArgs e );
    }
}
