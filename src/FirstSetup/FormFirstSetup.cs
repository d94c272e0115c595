/*
 * Runs a three-page first-run setup wizard by embedding three child forms as non-top-level
 * controls inside the designer's panel. Each page switch shows one page and hides the other two.
 * The pages raise events, and the handlers save the admin-mode and auto-start choices to
 * application settings at once before moving on, so going Back never undoes a saved value. The
 * dialog result stays Cancel unless OK is clicked on the last page. The background is painted with
 * a faded, rotated application image.
 */
namespace CyneRex.PetiteMonitor.FirstSetup
{
    public partial class FormFirstSetup : Form
    {
        private FormConfirmAdminMode formConfirmAdminMode;
        private FormConfirmAutoStart formConfirmAutoStart;
        private FormConfirmLast formConfirmLast;

        public FormFirstSetup()
        {
            InitializeComponent();

            // Set before any page is shown so that closing the window by any route other than the
            // last page's OK reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;

            // 管理者権限確認
            formConfirmAdminMode = new()
            {
                Visible = false, // 最初は非表示
            };
            // A Form must have TopLevel set to false before it can be added to another control's
            // Controls collection; WinForms rejects a top-level form there.
            formConfirmAdminMode.TopLevel = false;
            this.panel1.Controls.Add(formConfirmAdminMode);
            formConfirmAdminMode.Dock = DockStyle.Fill;
            formConfirmAdminMode.AdminModeConfirmed += Form_AdminModeConfirmed; // 確定イベント

            // 自動起動
            formConfirmAutoStart = new()
            {
                Visible = false, // 最初は非表示
            };
            formConfirmAutoStart.TopLevel = false;
            this.panel1.Controls.Add(formConfirmAutoStart);
            formConfirmAutoStart.Dock = DockStyle.Fill;
            formConfirmAutoStart.AutoStartConfirmed += Form_AutoStartConfirmed; // 確定イベント
            formConfirmAutoStart.BackClicked += Form_AutoStartPageBackClicked; // 戻るイベント

            // 最終確認
            formConfirmLast = new()
            {
                Visible = false, // 最初は非表示
            };
            formConfirmLast.TopLevel = false;
            this.panel1.Controls.Add(formConfirmLast);
            formConfirmLast.Dock = DockStyle.Fill;
            formConfirmLast.BackClicked += Form_LastPageBackClicked; // 戻るイベント
            formConfirmLast.OKClicked += Form_LastPageOKClicked;

            // 最前面に移動する
            WinFormsHelper.BringToFront(this);
        }

        private void FormFirstSetup_Load(object sender, EventArgs e)
        {
            // All three pages stay hidden until Load, so the wizard always starts on the
            // admin-mode page.
            ShowAdminModePage();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            DrawBackground(e.Graphics, this.Width, this.Height);
        }

        #region 各画面に切り替え
        private void ShowAdminModePage()
        {
            formConfirmAdminMode.Show();
            formConfirmAutoStart.Hide();
            formConfirmLast.Hide();
        }

        public void ShowAutoStartPage()
        {
            formConfirmAutoStart.Show();
            formConfirmAdminMode.Hide();
            formConfirmLast.Hide();
        }

        public void ShowLastPage()
        {
            formConfirmLast.Show();
            formConfirmAdminMode.Hide();
            formConfirmAutoStart.Hide();
        }
        #endregion

        #region 管理者権限確定
        /// <summary>
        /// 管理者権限確定
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">EventArgs</param>
        private void Form_AdminModeConfirmed(object? sender, EventArgs e)
        {
            // The value is saved only when both the sender and the event args have the expected
            // types; otherwise the event is ignored and the page does not change.
            if (sender is FormConfirmAdminMode)
            {
                if (e is FormConfirmAdminMode.AdminModeConfirmedEventArgs eve)
                {
                    // Saved immediately, so this choice is kept even if the wizard is later
                    // cancelled.
                    Properties.Settings.Default.AdminMode = eve.IsAdminMode;
                    Properties.Settings.Default.Save();

                    // 自動起動ページに移動
                    ShowAutoStartPage();
                }
            }
        }
        #endregion

        #region 自動起動確定
        /// <summary>
        /// 自動起動確定
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">EventArgs</param>
        private void Form_AutoStartConfirmed(object? sender, EventArgs e)
        {
            if (sender is FormConfirmAutoStart)
            {
                if (e is FormConfirmAutoStart.AutoStartConfirmedEventArgs eve)
                {
                    // As with admin mode, the value is persisted before the page changes and is
                    // not rolled back by Back or Cancel.
                    Properties.Settings.Default.AutoStart = eve.IsAutoStart;
                    Properties.Settings.Default.Save();

                    // 終了ページに移動
                    ShowLastPage();
                }
            }
        }

        private void Form_AutoStartPageBackClicked(object? sender, EventArgs e)
        {
            ShowAdminModePage();
        }
        #endregion

        #region 最終確認

        private void Form_LastPageBackClicked(object? sender, EventArgs e)
        {
            ShowAutoStartPage();
        }
        private void Form_LastPageOKClicked(object? sender, EventArgs e)
        {
            // This is the only place the result becomes OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region 壁紙ペイント
        /// <summary>
        /// Scales the image so its height is 1.2 times the target height. For example, a
        /// 268-pixel-high target and a 256-pixel image give a factor of about 1.256. The origin is
        /// then moved one scaled image width left of the right edge and 0.3 scaled heights above
        /// the bottom, and the image is rotated -30 degrees about that point. The transforms stay
        /// applied to g afterward.
        /// </summary>
        public static void DrawBackground(Graphics g, int Width, int Height)
        {
            Bitmap img = Resources.AppImage;
            float scalePercentage = (float)Height / (float)img.Height * 1.2f;

            g.Clear(SystemColors.Control);
            float rotationAngle = -30;

            // 画像の変形を行うmatrix
            g.TranslateTransform(Width - img.Width * scalePercentage * 1, Height - img.Height * scalePercentage * 0.3f);
            g.ScaleTransform(scalePercentage, scalePercentage);
            g.RotateTransform(rotationAngle);

            using (var imgAttr = new System.Drawing.Imaging.ImageAttributes())
            {
                var colorMatrix = new System.Drawing.Imaging.ColorMatrix();
                // Matrix33 scales alpha, so the image is drawn at 30% opacity while the other
                // channels keep their identity values.
                colorMatrix.Matrix33 = 0.3f;
                imgAttr.SetColorMatrix(colorMatrix);

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawImage(img,
                    new Rectangle(0, 0, img.Width, img.Height),
                    0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttr);
            }
        }
        #endregion
    }
}
