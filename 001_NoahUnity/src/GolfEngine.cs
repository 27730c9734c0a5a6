using UnityEngine;

public partial class GolfEngine
{
    public const string REVISION = "GOLF201310251653_0001";

    /// <summary>
    /// Club numbers are not contiguous (11, 13 and 30 follow 9), so look up the row by position in
    /// this array rather than by club number.
    /// </summary>
    public static readonly int[] GEAR_N_IDX = {
        1,
        2,
        3,
        4,
        5,
        6,
        7,
        8,
        9,
        11,
        13,
        30
    };
    /// <summary>
    /// Each row holds the carry and roll tuning for the club at the same index of GEAR_N_IDX, so
    /// the two arrays must keep the same length and order.
    /// </summary>
    public static readonly float[][] fGEAR_N_CARRYRUN = {
    	    new float[] {0.25f, 0.95f, 0.11f, 0.12f, 0.5f, 0.76f},
  	        new float[] {0.48f, 0.94f, 0.11f, 0.12f, 0.5f, 0.68f},
   	        new float[] {0.52f, 0.94f, 0.11f, 0.12f, 0.5f, 0.66f},
	        new float[] {0.57f, 0.94f, 0.11f, 0.12f, 0.5f, 0.62f},
	        new float[] {0.65f, 0.94f, 0.11f, 0.12f, 0.5f, 0.61f},
	        new float[] {0.80f, 0.94f, 0.11f, 0.12f, 0.5f, 0.60f},
        	new float[] {0.75f, 0.94f, 0.20f, 0.32f, 0.8f, 0.59f},
        	new float[] {0.85f, 0.94f, 0.20f, 0.32f, 0.8f, 0.56f},
    	    new float[] {0.95f, 0.94f, 0.20f, 0.32f, 0.8f, 0.56f},
   	        new float[] {0.80f, 0.95f, 0.20f, 0.32f, 0.8f, 0.55f},
  	        new float[] {0.75f, 0.95f, 0.20f, 0.32f, 0.8f, 0.55f},
   	        new float[] {0.55f, 0.95f, 0.20f, 0.32f, 0.8f, 0.55f}
    };

    /// <summary>
    /// Row order matches GEAR_N_IDX and fGEAR_N_CARRYRUN, so adding or moving a club means editing
    /// all three arrays together.
    /// </summary>
    public static readonly float[][] fGEAR_N_RUN = {
    	    new float[] {0.8f, 0.1f, 1.799f, 0.8f, 0.8f, 3f},
  	        new float[] {0.8f, 0.1f, 1.299f, 0.8f, 0.8f, 2f},
   	        new float[] {0.8f, 0.1f, 1.199f, 0.8f, 0.8f, 2f},
	        new float[] {0.8f, 0.1f, 1.099f, 0.8f, 0.8f, 2f},
	        new float[] {0.8f, 0.1f, 0.999f, 0.8f, 0.8f, 2f},
	        new float[] {0.8f, 0.1f, 0.899f, 0.8f, 0.8f, 1f},
        	new float[] {0.8f, 0.2f, 0.799f, 0.8f, 0.8f, 1f},
        	new float[] {0.8f, 0.2f, 0.699f, 0.8f, 0.8f, 1f},
    	    new float[] {0.8f, 0.2f, 0.599f, 0.8f, 0.8f, 1f},
   	        new float[] {0.8f, 0.2f, 0.499f, 0.8f, 0.8f, 0f},
  	        new float[] {0.8f, 0.2f, 0.399f, 0.8f, 0.8f, 0f},
   	        new float[] {0.8f, 0.2f, 0.499f, 0.8f, 0.8f, 0f}
    };
 
    /// <summary>
    /// Both fGEAR_W tables have three rows and must stay aligned with each other.
    /// </summary>
    public static readonly float[][] fGEAR_W_CARRYRUN = {
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.79f},
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.59f},
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.39f}
    };
    
    public static readonly float[][] fGEAR_W_RUN = {
        new float[] {0.83f, 0.0f, 1.09f, 1.0f, 1.1f, 4f},
        new float[] {0.83f, 0.0f, 0.79f, 1.0f, 1.2f, 3f},
        new float[] {0.83f, 0.2f, 0.39f, 1.0f, 1.3f, 2f}
    };

    public static readonly float[] fGEAR_PUTT_RUN = {0.4f, 0.95f, 1.3f, 0f, 1.5f, 0f};




    private const float fDEFAULTT = 0.001f;
    /// <summary>
    /// Gravity is negative, so a positive Y velocity means the ball is rising.
    /// </summary>
    private const float fGRV = -9.81f;
    private const float fBALLR = 0.025f;
    /// <summary>
    /// Mass is in kilograms and diameter in metres, so every derived force stays in SI units.
    /// </summary>
    private const float fBALLWEIGHT = 0.0453f;  //(kg)
    private const float fBALLREALD = 0.0427f;  //(m)
    private const float fRO = 1.205f;
    private const float fBALLI = 0.0000081f;    //00008100f
    private const float fPINR = 0.0095f;
    private const float fPINLENGTH = 2.4f;
    private const float fTEEUP = 0.04f;
    private const float fSHOTNORMALPARAM = 0.0f; //no shot parameter

    private const float fYARD2METER = 0.9144f;
    /// <summary>
    /// Both conversions derive from 0.9144 m per yard: 100 yards times 0.9144 gives 91.44 m, and
    /// 91.44 m times fMETER2YARD gives back 100 yards.
    /// </summary>
    private const float fMETER2YARD = 1 / 0.9144f;

    private bool bCalculating;
    private MyRandom myRnd;
    private WindParam wind_param;
	private PlayResult play_result;
    private PlayCourse play_course;
    private bool bShotTest;
	private bool bShotAbort;
    private SHOTTYPE TypeShot;
    private int calc_loop_cnt;

    private float debug_fYMax;
    private float debug_fYMaxBase;
    private float debug_fCarry;
    private float debug_fRun;
    private float debug_fCarryRun;
    private int debug_chk_cnt0;
    private int debug_chk_cnt1;
    private int debug_chk_cnt2;

    /// <summary>
    /// The header and footer frame saved simulation data; each begins and ends with CR LF so the
    /// markers sit on their own lines.
    /// </summary>
    static readonly char[] DataHeader = {
        '\r', '\n',
        '<', 'H', 'S', 'M', 'G', 'O', 'L', 'F', ' ', 'S', 'I', 'M', 'D', 'A', 'T', 'A', '>',  //<HSMGOLF SIMDATA>
        '\r', '\n'
    };

    static readonly char[] DataFooter = {
        '\r', '\n',
        '<', '/','H', 'S', 'M', 'G', 'O', 'L', 'F', ' ', 'S', 'I', 'M', 'D', 'A', 'T', 'A', '>',  //</HSMGOLF SIMDATA>
        '\r', '\n'
    };
    
}
