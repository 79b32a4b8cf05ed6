using System.Drawing;
using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Asks for the user name and password a site or proxy requests. OK returns DialogResult.OK.
    /// </summary>
    public class AuthRequest : Form
    {
        internal TextBox txtInfo;
        internal TextBox txtUser;
        internal TextBox txtPass;
        private Label lblUser;
        private Label lblPass;
        private Button btnOk;
        private Button btnCancel;

        public AuthRequest()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            txtInfo = new TextBox { Location = new Point(12, 12), Size = new Size(300, 40), Multiline = true, ReadOnly = true, BorderStyle = BorderStyle.None, BackColor = SystemColors.Control, TabStop = false, Name = "txtInfo" };
            lblUser = new Label { Location = new Point(12, 63), Size = new Size(70, 13), Text = "User Name:", Name = "lblUser" };
            txtUser = new TextBox { Location = new Point(88, 60), Size = new Size(224, 20), TabIndex = 0, Name = "txtUser" };
            lblPass = new Label { Location = new Point(12, 89), Size = new Size(70, 13), Text = "Password:", Name = "lblPass" };
            txtPass = new TextBox { Location = new Point(88, 86), Size = new Size(224, 20), TabIndex = 1, UseSystemPasswordChar = true, Name = "txtPass" };
            btnOk = new Button { Location = new Point(156, 116), Size = new Size(75, 23), TabIndex = 2, Text = "OK", DialogResult = DialogResult.OK, Name = "btnOk" };
            btnCancel = new Button { Location = new Point(237, 116), Size = new Size(75, 23), TabIndex = 3, Text = "Cancel", DialogResult = DialogResult.Cancel, Name = "btnCancel" };
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 151);
            Controls.AddRange(new Control[] { txtInfo, lblUser, txtUser, lblPass, txtPass, btnOk, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "AuthRequest";
            Text = "Authentication Required";
        }
    }
}
