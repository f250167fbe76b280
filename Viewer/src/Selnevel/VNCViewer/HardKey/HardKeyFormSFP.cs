/*
 * Lays out the largest hard-key panel for HardKeyForm, adding an OK key, four direction keys and a
 * PREVIOUS key to the digit pad. InitButtonCatalog stores one HardKeyButtonDesc per key in the
 * inherited buttonCatalog, each with a HardKeyBit, a numeric code, two Resources images named with
 * _N and _C endings, one picture box and a placement pair, and then disposes the six inherited
 * boxes left without an entry. The VNCClient constructor gives the connection to the base class
 * before setting the dark grey background and ClientSize.
 */
using System.Drawing;
using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;
using Selnevel.VNCViewer.HardKey.KeyBase;

namespace Selnevel.VNCViewer.HardKey
{
    //------------------------------------------------------------------------------------------------------
    /// <summary>
    /// ハードキーフォームSFPクラス
    /// </summary>
    //------------------------------------------------------------------------------------------------------
    public class HardKeyFormSFP : HardKeyForm
    {
        /// <summary>
        /// コンポーネント・ディレクタ
        /// </summary>
        private System.ComponentModel.IContainer components;

        //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        //-------------------------------------------------------------------------------------------------------
        public HardKeyFormSFP()
        {
            // Without a VNCClient, the base parameterless constructor runs implicitly and neither
            // colour nor size is set.
            InitializeComponent();
        }

        //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        //-------------------------------------------------------------------------------------------------------
        public HardKeyFormSFP(VNCClient vncClient)
            : base(vncClient)
        {
            // The base constructor has taken the connection first; afterwards ClientSize sets the
            // inner area to 396 by 440 rather than the outer window, so the border and title bar
            // make the window larger than that, unlike the Size used by the other two forms.
            InitializeComponent();

            //+-------------------+
            //| フォーム作成      |
            //+-------------------+
            // ハードキー ウィンドウの背景色
            this.BackColor = System.Drawing.Color.FromArgb(59, 59, 59);
            // ハードキー ウィンドウのサイズ
            ClientSize = new Size(396, 440);
        }

        /// <summary>
        /// Each picture box used below must stay out of the Dispose calls at the end of this
        /// method; disposed boxes cannot display a key.
        /// </summary>
        protected override void InitButtonCatalog()
        {
            //--------------
            // ボタンの配置
            //--------------
            buttonCatalog[HardKeyID.KEYID_HK_0] =
                new HardKeyButtonDesc(HardKeyBit.HK_0, 48, Resources.SFP_Key0_N, Resources.SFP_Key0_C, pictureBox0,
                    172, 376);
            // The digit keypad uses columns 108, 172 and 236 (step 64) and rows 220, 272, 324 and
            // 376 (step 52); codes run 48 for 0 to 57 for 9, with 0 at 172, 376 between asterisk
            // and sharp.
            buttonCatalog[HardKeyID.KEYID_HK_1] =
                new HardKeyButtonDesc(HardKeyBit.HK_1, 49, Resources.SFP_Key1_N, Resources.SFP_Key1_C, pictureBox1,
                    108, 220);

            buttonCatalog[HardKeyID.KEYID_HK_2] =
                new HardKeyButtonDesc(HardKeyBit.HK_2, 50, Resources.SFP_Key2_N, Resources.SFP_Key2_C, pictureBox2,
                    172, 220);
            buttonCatalog[HardKeyID.KEYID_HK_3] =
                new HardKeyButtonDesc(HardKeyBit.HK_3, 51, Resources.SFP_Key3_N, Resources.SFP_Key3_C, pictureBox3,
                    236, 220);
            buttonCatalog[HardKeyID.KEYID_HK_4] =
                new HardKeyButtonDesc(HardKeyBit.HK_4, 52, Resources.SFP_key4_N, Resources.SFP_key4_C, pictureBox4,
                    108, 272);
            buttonCatalog[HardKeyID.KEYID_HK_5] =
                new HardKeyButtonDesc(HardKeyBit.HK_5, 53, Resources.SFP_Key5_N, Resources.SFP_Key5_C, pictureBox5,
                    172, 272);
            buttonCatalog[HardKeyID.KEYID_HK_6] =
                new HardKeyButtonDesc(HardKeyBit.HK_6, 54, Resources.SFP_Key6_N, Resources.SFP_Key6_C, pictureBox6,
                    236, 272);
            buttonCatalog[HardKeyID.KEYID_HK_7] =
                new HardKeyButtonDesc(HardKeyBit.HK_7, 55, Resources.SFP_Key7_N, Resources.SFP_Key7_C, pictureBox7,
                    108, 324);
            buttonCatalog[HardKeyID.KEYID_HK_8] =
                new HardKeyButtonDesc(HardKeyBit.HK_8, 56, Resources.SFP_Key8_N, Resources.SFP_Key8_C, pictureBox8,
                    172, 324);
            buttonCatalog[HardKeyID.KEYID_HK_9] =
                new HardKeyButtonDesc(HardKeyBit.HK_9, 57, Resources.SFP_Key9_N, Resources.SFP_Key9_C, pictureBox9,
                    236, 324);
            buttonCatalog[HardKeyID.KEYID_HK_ASTERISK] =
                new HardKeyButtonDesc(HardKeyBit.HK_ASTERISK, 42, Resources.SFP_Keyasta_N, Resources.SFP_Keyasta_C, pictureBoxAsta,
                    108, 376);
            buttonCatalog[HardKeyID.KEYID_HK_SHARP] =
                new HardKeyButtonDesc(HardKeyBit.HK_SHARP, 35, Resources.SFP_KeySharp_N, Resources.SFP_KeySharp_C, pictureBoxSharp,
                    236, 376);
            // STOP, SAVEPOWER, CLEAR, ID and STATUS share the column at 312, at rows 364, 32, 272,
            // 220 and 152.
            buttonCatalog[HardKeyID.KEYID_HK_STOP] =
                new HardKeyButtonDesc(HardKeyBit.HK_STOP, 116, Resources.SFP_Stop_N, Resources.SFP_Stop_C, pictureBoxStop,
                    312, 364);
            buttonCatalog[HardKeyID.KEYID_HK_SAVEPOWER] =
                new HardKeyButtonDesc(HardKeyBit.HK_SAVEPOWER, 121, Resources.SFP_Energysave_N, Resources.SFP_Energysave_C, pictureBoxSavePower,
                    312, 32);
            buttonCatalog[HardKeyID.KEYID_HK_CLEAR] =
                new HardKeyButtonDesc(HardKeyBit.HK_CLEAR, 65535, Resources.SFP_KeyClear_N, Resources.SFP_KeyClear_C, pictureBoxClear,
                    312, 272);
            buttonCatalog[HardKeyID.KEYID_HK_ID] =
                new HardKeyButtonDesc(HardKeyBit.HK_ID, 105, Resources.SFP_KeyID_N, Resources.SFP_KeyID_C, pictureBoxID,
                    312, 220);
            // TOPMENU sits alone in the top-left corner at 32, 32 and keeps code 109 as in the AiR
            // form.
            buttonCatalog[HardKeyID.KEYID_HK_TOPMENU] =
                new HardKeyButtonDesc(HardKeyBit.HK_TOPMENU, 109, Resources.SFP_Home_N, Resources.SFP_Home_C, pictureBoxTopMenu,
                    32, 32);
            buttonCatalog[HardKeyID.KEYID_HK_STATUS] =
                new HardKeyButtonDesc(HardKeyBit.HK_STATUS, 111, Resources.SFP_Statuscheck_N, Resources.SFP_Statuscheck_C, pictureBoxStatus,
                    312, 152);
            // OK at 168, 84 is the centre of a cross: UP at 168, 32 above, DOWN at 168, 152 below,
            // LEFT at 116, 84 and RIGHT at 236, 84. OK, PREVIOUS and the direction keys all use
            // codes between 65288 and 65364, far above the digit codes.
            buttonCatalog[HardKeyID.KEYID_HK_OK] =
                new HardKeyButtonDesc(HardKeyBit.HK_OK, 65293, Resources.SFP_KeyOK_N, Resources.SFP_KeyOK_C, pictureBoxOK,
                    168, 84);
            // The bit for this key is HK_PREVIOUSKEY while its ID is KEYID_HK_PREVIOUS; the two
            // names differ, so both are needed when tracing the key.
            buttonCatalog[HardKeyID.KEYID_HK_PREVIOUS] =
                new HardKeyButtonDesc(HardKeyBit.HK_PREVIOUSKEY, 65288, Resources.SFP_Previous_N, Resources.SFP_Previous_C, pictureBoxPrevious,
                    32, 152);
            buttonCatalog[HardKeyID.KEYID_HK_UP] =
                new HardKeyButtonDesc(HardKeyBit.HK_UP, 65362, Resources.SFP_Keyup_N, Resources.SFP_Keyup_C, pictureBoxUp,
                    168, 32);
            buttonCatalog[HardKeyID.KEYID_HK_DOWN] =
                new HardKeyButtonDesc(HardKeyBit.HK_DOWN, 65364, Resources.SFP_Keydown_N, Resources.SFP_Keydown_C, pictureBoxDown,
                    168, 152);
            buttonCatalog[HardKeyID.KEYID_HK_LEFT] =
                new HardKeyButtonDesc(HardKeyBit.HK_LEFT, 65361, Resources.SFP_Keyleft_N, Resources.SFP_Keyleft_C, pictureBoxLeft,
                    116, 84);
            buttonCatalog[HardKeyID.KEYID_HK_RIGHT] =
                new HardKeyButtonDesc(HardKeyBit.HK_RIGHT, 65363, Resources.SFP_Keyright_N, Resources.SFP_Keyright_C, pictureBoxRight,
                    236, 84);

            // ここまではこのフォームが独自に使うボタン

            pictureBoxStart.Dispose();
            // pictureBoxStart and the boxes below have no entry in this layout and are disposed
            // after the catalog is filled; START, HELP, USERMODE, RESET, COUNTER and the custom
            // key are therefore absent from this panel.
            pictureBoxHelp.Dispose();
            pictureBoxUserMode.Dispose();
            pictureBoxReset.Dispose();
            pictureBoxCounter.Dispose();
            pictureBoxCustom.Dispose();

        }

        //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// 使用しているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false。</param>
        //-------------------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call; the null check covers a
            // constructor that never reached InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose always runs last, so the form itself and its child controls are
            // released after the container.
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
