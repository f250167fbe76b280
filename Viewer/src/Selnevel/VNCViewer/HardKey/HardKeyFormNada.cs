/*
 * Lays out a compact hard-key panel for HardKeyForm: InitButtonCatalog puts one HardKeyButtonDesc
 * per visible key into the inherited buttonCatalog and then disposes the inherited picture boxes
 * this layout does not use. Each entry pairs a HardKeyID and HardKeyBit with a numeric code, two
 * Resources images prefixed NADA, one picture box and a placement pair. Unlike the AiR layout this
 * one has a HELP key but no custom, top-menu or status keys. The VNCClient constructor passes the
 * connection to the base class before setting colour and size.
 */
using Selnevel.VNCViewer.Properties;
using Selnevel.VNCViewer.HardKey.KeyBase;

namespace Selnevel.VNCViewer.HardKey
{
    //------------------------------------------------------------------------------------------------------
    /// <summary>
    /// ハードキーフォームNADAクラス
    /// </summary>
    //------------------------------------------------------------------------------------------------------
    public class HardKeyFormNada : HardKeyForm
    {
        /// <summary>
        /// コンポーネント・ディレクタ
        /// </summary>
        private System.ComponentModel.IContainer components;

        //------------------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        //------------------------------------------------------------------------------------------------------
        public HardKeyFormNada()
        {
            // The parameterless path calls the base parameterless constructor implicitly and
            // changes neither background nor window size.
            InitializeComponent();
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vncClient">接続中の VNC</param>
        /// -------------------------------------------------------------------------------------------
        public HardKeyFormNada(VNCClient vncClient)
            : base(vncClient)
        {
            // After the base class has taken the connection and the empty container exists, the
            // blue-grey background and the 370 by 280 Size are applied; Size counts border and
            // title bar, so the drawing area is smaller.
            InitializeComponent();

            //+-------------------+
            //| フォーム作成      |
            //+-------------------+
            // ハードキー ウィンドウの背景色
            this.BackColor = System.Drawing.Color.FromArgb(93, 126, 143);

            // ハードキー ウィンドウの幅：370,  高さ：280
            this.Size = new System.Drawing.Size(370, 280);
        }

        /// <summary>
        /// Entries and Dispose calls must stay in step: a picture box named in an entry here must
        /// not also be disposed at the end of this method, or that key has nothing left to show.
        /// </summary>
        protected override void InitButtonCatalog()
        {
            // RESET, HELP and USERMODE form a left column at about 21 to 25, with rows at 22, 81
            // and 121; their codes 114, 103 and 117 differ from the digit range.
            buttonCatalog[HardKeyID.KEYID_HK_RESET] =
                new HardKeyButtonDesc(HardKeyBit.HK_RESET, 114, Resources.NADA_reset, Resources.NADA_reset_p, pictureBoxReset,
                    21, 22);

            buttonCatalog[HardKeyID.KEYID_HK_HELP] =
                new HardKeyButtonDesc(HardKeyBit.HK_HELP, 103, Resources.NADA_help, Resources.NADA_help_p, pictureBoxHelp,
                    25, 81);

            buttonCatalog[HardKeyID.KEYID_HK_USERMODE] =
                new HardKeyButtonDesc(HardKeyBit.HK_USERMODE, 117, Resources.NADA_usermode, Resources.NADA_usermode_p, pictureBoxUserMode,
                    25, 121);

            // Digit codes follow the same scheme as the AiR form, 49 for 1 up to 57 for 9. The
            // grid here uses columns 81, 124 and 168 and rows 22, 64, 108 and 152, tighter than
            // the AiR keypad.
            buttonCatalog[HardKeyID.KEYID_HK_1] =
                new HardKeyButtonDesc(HardKeyBit.HK_1, 49, Resources.NADA_tenkey_1, Resources.NADA_tenkey_1_p, pictureBox1,
                    81, 22);

            buttonCatalog[HardKeyID.KEYID_HK_2] =
                new HardKeyButtonDesc(HardKeyBit.HK_2, 50, Resources.NADA_tenkey_2, Resources.NADA_tenkey_2_p, pictureBox2,
                    124, 22);

            buttonCatalog[HardKeyID.KEYID_HK_3] =
                new HardKeyButtonDesc(HardKeyBit.HK_3, 51, Resources.NADA_tenkey_3, Resources.NADA_tenkey_3_p, pictureBox3,
                    168, 22);

            buttonCatalog[HardKeyID.KEYID_HK_4] =
                new HardKeyButtonDesc(HardKeyBit.HK_4, 52, Resources.NADA_tenkey_4, Resources.NADA_tenkey_4_p, pictureBox4,
                    81, 64);

            buttonCatalog[HardKeyID.KEYID_HK_5] =
                new HardKeyButtonDesc(HardKeyBit.HK_5, 53, Resources.NADA_tenkey_5, Resources.NADA_tenkey_5_p, pictureBox5,
                    124, 64);

            buttonCatalog[HardKeyID.KEYID_HK_6] =
                new HardKeyButtonDesc(HardKeyBit.HK_6, 54, Resources.NADA_tenkey_6, Resources.NADA_tenkey_6_p, pictureBox6,
                    168, 64);

            buttonCatalog[HardKeyID.KEYID_HK_7] =
                new HardKeyButtonDesc(HardKeyBit.HK_7, 55, Resources.NADA_tenkey_7, Resources.NADA_tenkey_7_p, pictureBox7,
                    81, 108);

            buttonCatalog[HardKeyID.KEYID_HK_8] =
                new HardKeyButtonDesc(HardKeyBit.HK_8, 56, Resources.NADA_tenkey_8, Resources.NADA_tenkey_8_p, pictureBox8,
                    124, 108);

            buttonCatalog[HardKeyID.KEYID_HK_9] =
                new HardKeyButtonDesc(HardKeyBit.HK_9, 57, Resources.NADA_tenkey_9, Resources.NADA_tenkey_9_p, pictureBox9,
                    168, 108);

            // 0 is placed at 124, 152, the middle column of the bottom row, with asterisk at 81
            // and sharp at 168 on either side.
            buttonCatalog[HardKeyID.KEYID_HK_0] =
                new HardKeyButtonDesc(HardKeyBit.HK_0, 48, Resources.NADA_tenkey_0, Resources.NADA_tenkey_0_p, pictureBox0,
                    124, 152);

            buttonCatalog[HardKeyID.KEYID_HK_ASTERISK] =
                new HardKeyButtonDesc(HardKeyBit.HK_ASTERISK, 42, Resources.NADA_asterisk, Resources.NADA_asterisk_p, pictureBoxAsta,
                    81, 152);

            buttonCatalog[HardKeyID.KEYID_HK_SHARP] =
                new HardKeyButtonDesc(HardKeyBit.HK_SHARP, 35, Resources.NADA_sharp, Resources.NADA_sharp_p, pictureBoxSharp,
                    168, 152);

            buttonCatalog[HardKeyID.KEYID_HK_ID] =
                new HardKeyButtonDesc(HardKeyBit.HK_ID, 105, Resources.NADA_id, Resources.NADA_id_p, pictureBoxID,
                    81, 196);

            // CLEAR keeps the 65535 code it has in the other two forms.
            buttonCatalog[HardKeyID.KEYID_HK_CLEAR] =
                new HardKeyButtonDesc(HardKeyBit.HK_CLEAR, 65535, Resources.NADA_clear, Resources.NADA_clear_p, pictureBoxClear,
                    168, 196);

            // SAVEPOWER, COUNTER, START and STOP sit to the right of the keypad, between x 235 and
            // 315.
            buttonCatalog[HardKeyID.KEYID_HK_SAVEPOWER] =
                new HardKeyButtonDesc(HardKeyBit.HK_SAVEPOWER, 121, Resources.NADA_savepower, Resources.NADA_savepower_p, pictureBoxSavePower,
                    253, 22);

            buttonCatalog[HardKeyID.KEYID_HK_COUNTER] =
                new HardKeyButtonDesc(HardKeyBit.HK_COUNTER, 99, Resources.NADA_counter, Resources.NADA_counter_p, pictureBoxCounter,
                    315, 66);

            buttonCatalog[HardKeyID.KEYID_HK_START] =
                new HardKeyButtonDesc(HardKeyBit.HK_START, 115, Resources.NADA_start, Resources.NADA_start_p, pictureBoxStart,
                    235, 155);

            buttonCatalog[HardKeyID.KEYID_HK_STOP] =
                new HardKeyButtonDesc(HardKeyBit.HK_STOP, 116, Resources.NADA_stop, Resources.NADA_stop_p, pictureBoxStop,
                    291, 128);

            // ここまではこのフォームが独自に使うボタン

            pictureBoxCustom.Dispose();
            // pictureBoxCustom and the boxes below have no entry in this layout and are disposed
            // after the catalog is built; reusing one for a new key means deleting its Dispose
            // call.
            pictureBoxTopMenu.Dispose();
            pictureBoxStatus.Dispose();
            pictureBoxOK.Dispose();
            pictureBoxPrevious.Dispose();
            pictureBoxUp.Dispose();
            pictureBoxDown.Dispose();
            pictureBoxLeft.Dispose();
            pictureBoxRight.Dispose();
        }

        //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// 使用しているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false。</param>
        //-------------------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call, with disposing true, releases the container; the null
            // check protects against a constructor that stopped before InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base form is disposed whether or not disposing is true, after this class has
            // released its own container.
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナ で生成されたコード

        //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// デザイナのサポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        //-------------------------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
