/*
 * Builds one hard-key panel on top of HardKeyForm by filling the inherited buttonCatalog with a
 * HardKeyButtonDesc for each key this layout shows, then disposing the inherited picture boxes it
 * leaves out. Each entry ties a HardKeyID to a HardKeyBit, a numeric code, two Resources images,
 * one inherited picture box and a pair of placement numbers. The VNCClient constructor hands the
 * connection to the base class first and only then sets the light grey background and window size,
 * while the parameterless constructor sets neither.
 */
using System.Drawing;
using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;
using Selnevel.VNCViewer.HardKey.KeyBase;


namespace Selnevel.VNCViewer.HardKey
{
    /// -------------------------------------------------------------------------------------------
    /// <summary>
    /// ハードキー画像(HardKeyAiR)クラス
    /// </summary>
    /// -------------------------------------------------------------------------------------------
    public class HardKeyFormAiR : HardKeyForm
    {
        /// <summary>
        /// コンポーネント・ディレクタ
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// -------------------------------------------------------------------------------------------
        public HardKeyFormAiR()
        {
            // With no VNCClient the base parameterless constructor runs implicitly, and background
            // colour and size are left as they are, unlike the constructor below.
            InitializeComponent();
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vncClient">接続中の VNC</param>
        /// -------------------------------------------------------------------------------------------
        public HardKeyFormAiR(VNCClient vncClient)
            : base(vncClient)
        {
            // The base constructor has already received the connection by this point;
            // InitializeComponent only creates the components container and adds nothing to it.
            InitializeComponent();

            // フォーム
            this.BackColor = Color.FromArgb(210, 210, 210);
            // Size includes the window border and title bar, so the area left for the key images
            // is smaller than 410 by 415.
            this.Size = new System.Drawing.Size(410, 415);
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// ハードキー・ボタンの一覧を準備する
        /// </summary>
        /// -------------------------------------------------------------------------------------------
        protected override void InitButtonCatalog()
        {
            //--------------
            // ボタンの配置
            //--------------
            buttonCatalog[HardKeyID.KEYID_HK_UHOME] =
                new HardKeyButtonDesc(HardKeyBit.HK_UHOME, 112, Resources.AiR_uhome, Resources.AiR_uhome_p, pictureBoxCustom,
                    28, 102);

            // Every entry is stored under its HardKeyID, and its first two arguments pair a
            // HardKeyBit with a numeric code; the same key carries the same code in every form of
            // this document, for example TOPMENU with 109 here and in the SFP form.
            buttonCatalog[HardKeyID.KEYID_HK_TOPMENU] =
                new HardKeyButtonDesc(HardKeyBit.HK_TOPMENU, 109, Resources.AiR_home, Resources.AiR_home_p, pictureBoxTopMenu,
                    28, 33);

            buttonCatalog[HardKeyID.KEYID_HK_STATUS] =
                new HardKeyButtonDesc(HardKeyBit.HK_STATUS, 111, Resources.AiR_status, Resources.AiR_status_p, pictureBoxStatus,
                    28, 302);

            // The digit keys use codes 48 to 57 in digit order, HK_0 at 48 up to HK_9 at 57. Their
            // trailing pairs form a keypad grid with columns at 161, 214 and 266 and rows at 33,
            // 78, 123 and 168, so 0 lands in the middle column of the bottom row, between asterisk
            // and sharp.
            buttonCatalog[HardKeyID.KEYID_HK_0] =
                new HardKeyButtonDesc(HardKeyBit.HK_0, 48, Resources.AiR_tenkey_0, Resources.AiR_tenkey_0_p, pictureBox0,
                    214, 168);

            buttonCatalog[HardKeyID.KEYID_HK_1] =
                new HardKeyButtonDesc(HardKeyBit.HK_1, 49, Resources.AiR_tenkey_1, Resources.AiR_tenkey_1_p, pictureBox1,
                    161, 33);

            buttonCatalog[HardKeyID.KEYID_HK_2] =
                new HardKeyButtonDesc(HardKeyBit.HK_2, 50, Resources.AiR_tenkey_2, Resources.AiR_tenkey_2_p, pictureBox2,
                    214, 33);

            buttonCatalog[HardKeyID.KEYID_HK_3] =
                new HardKeyButtonDesc(HardKeyBit.HK_3, 51, Resources.AiR_tenkey_3, Resources.AiR_tenkey_3_p, pictureBox3,
                    266, 33);

            buttonCatalog[HardKeyID.KEYID_HK_4] =
                new HardKeyButtonDesc(HardKeyBit.HK_4, 52, Resources.AiR_tenkey_4, Resources.AiR_tenkey_4_p, pictureBox4,
                    161, 78);

            buttonCatalog[HardKeyID.KEYID_HK_5] =
                new HardKeyButtonDesc(HardKeyBit.HK_5, 53, Resources.AiR_tenkey_5, Resources.AiR_tenkey_5_p, pictureBox5,
                    214, 78);

            buttonCatalog[HardKeyID.KEYID_HK_6] =
                new HardKeyButtonDesc(HardKeyBit.HK_6, 54, Resources.AiR_tenkey_6, Resources.AiR_tenkey_6_p, pictureBox6,
                    266, 78);

            buttonCatalog[HardKeyID.KEYID_HK_7] =
                new HardKeyButtonDesc(HardKeyBit.HK_7, 55, Resources.AiR_tenkey_7, Resources.AiR_tenkey_7_p, pictureBox7,
                    161, 123);

            buttonCatalog[HardKeyID.KEYID_HK_8] =
                new HardKeyButtonDesc(HardKeyBit.HK_8, 56, Resources.AiR_tenkey_8, Resources.AiR_tenkey_8_p, pictureBox8,
                    214, 123);

            buttonCatalog[HardKeyID.KEYID_HK_9] =
                new HardKeyButtonDesc(HardKeyBit.HK_9, 57, Resources.AiR_tenkey_9, Resources.AiR_tenkey_9_p, pictureBox9,
                    266, 123);

            buttonCatalog[HardKeyID.KEYID_HK_ASTERISK] =
                new HardKeyButtonDesc(HardKeyBit.HK_ASTERISK, 42, Resources.AiR_asterisk, Resources.AiR_asterisk_p, pictureBoxAsta,
                    161, 168);

            buttonCatalog[HardKeyID.KEYID_HK_SHARP] =
                new HardKeyButtonDesc(HardKeyBit.HK_SHARP, 35, Resources.AiR_sharp, Resources.AiR_sharp_p, pictureBoxSharp,
                    266, 168);

            buttonCatalog[HardKeyID.KEYID_HK_ID] =
                new HardKeyButtonDesc(HardKeyBit.HK_ID, 105, Resources.AiR_id, Resources.AiR_id_p, pictureBoxID,
                    161, 225);

            // CLEAR uses 65535 in all three forms and is the only code in this layout above 121.
            buttonCatalog[HardKeyID.KEYID_HK_CLEAR] =
                new HardKeyButtonDesc(HardKeyBit.HK_CLEAR, 65535, Resources.AiR_clear, Resources.AiR_clear_p, pictureBoxClear,
                    266, 225);

            buttonCatalog[HardKeyID.KEYID_HK_RESET] =
                new HardKeyButtonDesc(HardKeyBit.HK_RESET, 114, Resources.AiR_reset, Resources.AiR_reset_p, pictureBoxReset,
                    161, 281);

            // START and STOP sit off the keypad grid: START at 243, 270 and STOP at 313, 260, next
            // to RESET at 161, 281 in the keypad's left column.
            buttonCatalog[HardKeyID.KEYID_HK_START] =
                new HardKeyButtonDesc(HardKeyBit.HK_START, 115, Resources.AiR_start, Resources.AiR_start_p, pictureBoxStart,
                    243, 270);

            buttonCatalog[HardKeyID.KEYID_HK_STOP] =
                new HardKeyButtonDesc(HardKeyBit.HK_STOP, 116, Resources.AiR_stop, Resources.AiR_stop_p, pictureBoxStop,
                    313, 260);

            // SAVEPOWER, USERMODE and COUNTER share the column at 334, to the right of the keypad.
            buttonCatalog[HardKeyID.KEYID_HK_SAVEPOWER] =
                new HardKeyButtonDesc(HardKeyBit.HK_SAVEPOWER, 121, Resources.AiR_savepower, Resources.AiR_savepower_p, pictureBoxSavePower,
                    334, 33);

            buttonCatalog[HardKeyID.KEYID_HK_USERMODE] =
                new HardKeyButtonDesc(HardKeyBit.HK_USERMODE, 117, Resources.AiR_usermode, Resources.AiR_usermode_p, pictureBoxUserMode,
                    334, 101);

            buttonCatalog[HardKeyID.KEYID_HK_COUNTER] =
                new HardKeyButtonDesc(HardKeyBit.HK_COUNTER, 99, Resources.AiR_counter, Resources.AiR_counter_p, pictureBoxCounter,
                    334, 168);

            // ここまではこのフォームが独自に使うボタン

            pictureBoxHelp.Dispose();
            // pictureBoxHelp and the picture boxes below get no catalog entry in this layout and
            // are disposed once the catalog is filled; a key added later that uses one of them
            // needs its Dispose call removed, because a disposed control cannot be shown again.
            pictureBoxOK.Dispose();
            pictureBoxPrevious.Dispose();
            pictureBoxUp.Dispose();
            pictureBoxDown.Dispose();
            pictureBoxLeft.Dispose();
            pictureBoxRight.Dispose();
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 使用しているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false。</param>
        /// -------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // The container is released only when disposing is true, that is on an explicit
            // Dispose call rather than from a finalizer; the null check covers a constructor that
            // failed before InitializeComponent created it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose runs in both cases, so the form and its child controls release their
            // own resources after the container.
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナ で生成されたコード
        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// デザイナのサポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        /// -------------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
