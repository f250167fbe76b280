namespace Selnevel.VNCViewer
{
	/// <summary>
	/// Bit masks tested against the 4-byte hard-key word. Each member except CURSOR takes its value
	/// from HardKeyID, so the two enums must change together.
	/// </summary>
	public enum HardKeyBit : uint
	{
		/// <summary>
		/// [0] Number 0
		/// </summary>
		NUM_0 = (uint)HardKeyID.NUM_0,

		/// <summary>
		/// [1] Number 1
		/// </summary>
		NUM_1 = (uint)HardKeyID.NUM_1,

		/// <summary>
		/// [2] Number 2
		/// </summary>
		NUM_2 = (uint)HardKeyID.NUM_2,

		/// <summary>
		/// [3] Number 3
		/// </summary>
		NUM_3 = (uint)HardKeyID.NUM_3,

		/// <summary>
		/// [4] Number 4
		/// </summary>
		NUM_4 = (uint)HardKeyID.NUM_4,

		/// <summary>
		/// [5] Number 5
		/// </summary>
		NUM_5 = (uint)HardKeyID.NUM_5,

		/// <summary>
		/// [6] Number 6
		/// </summary>
		NUM_6 = (uint)HardKeyID.NUM_6,

		/// <summary>
		/// [7] Number 7
		/// </summary>
		NUM_7 = (uint)HardKeyID.NUM_7,

		/// <summary>
		/// [8] Number 8
		/// </summary>
		NUM_8 = (uint)HardKeyID.NUM_8,

		/// <summary>
		/// [9] Number 9
		/// </summary>
		NUM_9 = (uint)HardKeyID.NUM_9,

		/// <summary>
		/// [10] #
		/// </summary>
		SHARP = (uint)HardKeyID.SHARP,

		/// <summary>
		/// [11] *
		/// </summary>
		ASTER = (uint)HardKeyID.ASTER,

		/// <summary>
		/// [12] Start
		/// </summary>
		START = (uint)HardKeyID.START,

		/// <summary>
		///[13] Stop
		/// </summary>
		STOP = (uint)HardKeyID.STOP,

		/// <summary>
		/// [14] Clear
		/// </summary>
		GIDE = (uint)HardKeyID.GIDE,

		/// <summary>
		/// [15] User
		/// </summary>
		USER = (uint)HardKeyID.USER,

		/// <summary>
		/// [16] Reset
		/// </summary>
		RESET = (uint)HardKeyID.RESET,

		/// <summary>
		/// [17] Counter
		/// </summary>
		COUNTER = (uint)HardKeyID.COUNTER,

		/// <summary>
		/// [18] Eco
		/// </summary>
		ECO = (uint)HardKeyID.ECO,

		/// <summary>
		/// [23] Clear
		/// </summary>
		CLEAR = (uint)HardKeyID.CLEAR,

		/// <summary>
		/// [25] ID
		/// </summary>
		ID = (uint)HardKeyID.ID,

		/// <summary>
		/// [26] menu
		/// </summary>
		PORTAL = (uint)HardKeyID.PORTAL,

		/// <summary>
		/// [27] Main
		/// </summary>
		MAIN = (uint)HardKeyID.MAIN,

		/// <summary>
		/// [28] Volume
		/// </summary>
		VOLUME = (uint)HardKeyID.VOLUME,

		/// <summary>
		/// [29] Setup
		/// </summary>
		SYSTEM = (uint)HardKeyID.SYSTEM,

		/// <summary>
		/// [30] Enter
		/// </summary>
		OK = (uint)HardKeyID.OK,

		/// <summary>
		/// [31] Return
		/// </summary>
		PREV = (uint)HardKeyID.PREV,

		/// <summary>
		/// [32] Shutter
		/// </summary>
		CURSOR = 0x08000000,

		// Names the hard-key panels (HardKey/HardKeyForm*.cs) use, mapped onto the bits above.
		// The four arrow keys exist on cursor (SFP) devices.
		HK_0 = NUM_0, HK_1 = NUM_1, HK_2 = NUM_2, HK_3 = NUM_3, HK_4 = NUM_4,
		HK_5 = NUM_5, HK_6 = NUM_6, HK_7 = NUM_7, HK_8 = NUM_8, HK_9 = NUM_9,
		HK_ASTERISK = ASTER, HK_SHARP = SHARP, HK_START = START, HK_STOP = STOP, HK_HELP = GIDE,
		HK_USERMODE = USER, HK_RESET = RESET, HK_COUNTER = COUNTER, HK_SAVEPOWER = ECO, HK_CLEAR = CLEAR,
		HK_ID = ID, HK_UHOME = PORTAL, HK_TOPMENU = MAIN, HK_STATUS = SYSTEM, HK_OK = OK, HK_PREVIOUSKEY = PREV,
		HK_UP = CURSOR, HK_DOWN = CURSOR, HK_LEFT = CURSOR, HK_RIGHT = CURSOR,
	};


	/// <summary>
	/// Definition value of th VNC key input.
	/// </summary>
	public enum HardKeyID : uint
	{
		/// <summary>
		/// [0] Number 0
		/// </summary>
		NUM_0 = 0x0001,

		/// <summary>
		/// [1] Number 1
		/// </summary>
		NUM_1 = 0x0002,

		/// <summary>
		/// [2] Number 2
		/// </summary>
		NUM_2 = 0x0004,

		/// <summary>
		/// [3] Number 3
		/// </summary>
		NUM_3 = 0x0008,

		/// <summary>
		/// [4] Number 4
		/// </summary>
		NUM_4 = 0x0010,

		/// <summary>
		/// [5] Number 5
		/// </summary>
		NUM_5 = 0x0020,

		/// <summary>
		/// [6] Number 6
		/// </summary>
		NUM_6 = 0x0040,

		/// <summary>
		/// [7] Number 7
		/// </summary>
		NUM_7 = 0x0080,

		/// <summary>
		/// [8] Number 8
		/// </summary>
		NUM_8 = 0x0100,

		/// <summary>
		/// [9] Number 9
		/// </summary>
		NUM_9 = 0x0200,

		/// <summary>
		/// [10] #
		/// </summary>
		SHARP = 0x0400,

		/// <summary>
		/// [11] *
		/// </summary>
		ASTER = 0x0800,

		/// <summary>
		/// [12] Start
		/// </summary>
		START = 0x1000,

		/// <summary>
		///[13] Stop
		/// </summary>
		STOP = 0x2000,

		/// <summary>
		/// [14] Clear
		/// </summary>
		GIDE = 0x4000,

		/// <summary>
		/// [15] User
		/// </summary>
		USER = 0x8000,

		/// <summary>
		/// [16] Reset
		/// </summary>
		RESET = 0x10000,

		/// <summary>
		/// [17] Counter
		/// </summary>
		COUNTER = 0x20000,

		/// <summary>
		/// [18] Eco
		/// </summary>
		ECO = 0x40000,

		/// <summary>
		/// [23] Clear
		/// </summary>
		CLEAR = 0x80000,

		/// <summary>
		/// [25] ID
		/// </summary>
		ID = 0x100000,

		/// <summary>
		/// [26] menu
		/// </summary>
		PORTAL = 0x200000,

		/// <summary>
		/// [27] Main
		/// </summary>
		MAIN = 0x400000,

		/// <summary>
		/// [28] Volume
		/// </summary>
		VOLUME = 0x800000,

		/// <summary>
		/// [29] Setup
		/// </summary>
		SYSTEM = 0x1000000,

		/// <summary>
		/// [30] Enter
		/// </summary>
		OK = 0x02000000,

		/// <summary>
		/// [31] Return
		/// </summary>
		PREV = 0x04000000,

		/// <summary>
		/// up
		/// </summary>
		UP = 0x08000001,

		/// <summary>
		/// down
		/// </summary>
		DOWN = 0x08000002,

		/// <summary>
		/// left
		/// </summary>
		LEFT = 0x08000003,

		/// <summary>
		/// right
		/// </summary>
		RIGHT = 0x08000004,

		// Names the hard-key panels use as catalog keys, mapped onto the values above.
		KEYID_HK_0 = NUM_0, KEYID_HK_1 = NUM_1, KEYID_HK_2 = NUM_2, KEYID_HK_3 = NUM_3, KEYID_HK_4 = NUM_4,
		KEYID_HK_5 = NUM_5, KEYID_HK_6 = NUM_6, KEYID_HK_7 = NUM_7, KEYID_HK_8 = NUM_8, KEYID_HK_9 = NUM_9,
		KEYID_HK_ASTERISK = ASTER, KEYID_HK_SHARP = SHARP, KEYID_HK_START = START, KEYID_HK_STOP = STOP,
		KEYID_HK_HELP = GIDE, KEYID_HK_USERMODE = USER, KEYID_HK_RESET = RESET, KEYID_HK_COUNTER = COUNTER,
		KEYID_HK_SAVEPOWER = ECO, KEYID_HK_CLEAR = CLEAR, KEYID_HK_ID = ID, KEYID_HK_UHOME = PORTAL,
		KEYID_HK_TOPMENU = MAIN, KEYID_HK_STATUS = SYSTEM, KEYID_HK_OK = OK, KEYID_HK_PREVIOUS = PREV,
		KEYID_HK_UP = UP, KEYID_HK_DOWN = DOWN, KEYID_HK_LEFT = LEFT, KEYID_HK_RIGHT = RIGHT,
	};
}
