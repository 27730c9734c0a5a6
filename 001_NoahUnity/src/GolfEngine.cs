/*
 * Simulates a golf ball's path for one shot over a course loaded from a binary stream.
 * setCollision validates and parses the course into play_course, and setData checks a PlayInfo's
 * club, level and ball against the tables and stores it. setShotTest can then turn the next shot
 * into a flat, windless, straight full swing. shot runs calcShot, which turns power, drinks, ball
 * and seeded scatter into launch speed, loft, spin and spin-axis tilt, then steps the ball through
 * flight (drag, lift, spin decay, wind), bounces and rolling on a bilinearly interpolated height
 * grid with trees, pin and cup. The result is published under lockResult: getResult hands out a
 * copy resampled to fFRAMET, getResultFull every step, and setShotAbort may stop a running shot
 * from another thread.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class GolfEngine
{
    public const string REVISION = "GOLF201310251653_0001";

    /// <summary>
    /// Club numbers that map nGear to a row of fGEAR_N_CARRYRUN and fGEAR_N_RUN through
    /// getCarryRunRow; ascending, with one entry per row, 12 in all.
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
    /// Per-row shaping read in calcShot: [0] backspin bite at a bounce, [1] spin kept per bounce,
    /// [2] loft per up/down point, [3] spin share per up/down shift, [4] run share per shift, [5]
    /// scale on the lift coefficient.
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
    /// Bounce and roll: [0] tangential speed kept per bounce, [1] bite scale, [2] roll ease in
    /// fRollFric, [3] rebound scale, [4] slope pull while rolling, [5] bounce limit (a rebound can
    /// continue the flight up to run[5] + 1 times).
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
    /// Same columns for the wedges; calcShot spreads a level's wedges over these three rows.
    /// </summary>
    public static readonly float[][] fGEAR_W_CARRYRUN = {
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.79f},
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.59f},
        new float[] {0.7f, 0.85f, 0.2f, 0.3f, 0.83f, 1.39f}
    };
    
    /// <summary>
    /// Same columns as fGEAR_N_RUN, chosen by the same wedge row.
    /// </summary>
    public static readonly float[][] fGEAR_W_RUN = {
        new float[] {0.83f, 0.0f, 1.09f, 1.0f, 1.1f, 4f},
        new float[] {0.83f, 0.0f, 0.79f, 1.0f, 1.2f, 3f},
        new float[] {0.83f, 0.2f, 0.39f, 1.0f, 1.3f, 2f}
    };

    /// <summary>
    /// Putts start rolling and never enter flight, so only [2] (roll ease) and [4] (slope pull) are
    /// read.
    /// </summary>
    public static readonly float[] fGEAR_PUTT_RUN = {0.4f, 0.95f, 1.3f, 0f, 1.5f, 0f};




    /// <summary>
    /// Friction scale: fFRIC values are divided by it (or by it times gravity) in the bounce, roll
    /// and crown code.
    /// </summary>
    private const float fDEFAULTT = 0.001f;
    private const float fGRV = -9.81f;
    private const float fBALLR = 0.025f;
    private const float fBALLWEIGHT = 0.0453f;  //(kg)
    private const float fBALLREALD = 0.0427f;  //(m)
    /// <summary>
    /// Used as air density [kg/m³] in the drag, lift and spin-torque terms.
    /// </summary>
    private const float fRO = 1.205f;
    /// <summary>
    /// Moment of inertia [kg m²] that turns torque into spin loss; close to 2/5 m r² for
    /// fBALLWEIGHT and fBALLREALD: 0.4 × 0.0453 × 0.02135² ≈ 8.26e-6.
    /// </summary>
    private const float fBALLI = 0.0000081f;    //00008100f
    private const float fPINR = 0.0095f;
    private const float fPINLENGTH = 2.4f;
    /// <summary>
    /// [m] added to the start height when a non-putt is played from a TE lie.
    /// </summary>
    private const float fTEEUP = 0.04f;
    private const float fSHOTNORMALPARAM = 0.0f; //no shot parameter

    private const float fYARD2METER = 0.9144f;
    private const float fMETER2YARD = 1 / 0.9144f;

    /// <summary>
    /// True while shot() runs; read and written under lockResult.
    /// </summary>
    private bool bCalculating;
    /// <summary>
    /// Reseeded from nSeed at the start of every shot.
    /// </summary>
    private MyRandom myRnd;
    private WindParam wind_param;
	private PlayResult play_result;
    private PlayCourse play_course;
    private bool bShotTest;
	private bool bShotAbort;
    private SHOTTYPE TypeShot;
    /// <summary>
    /// Counts the integration steps of the last shot.
    /// </summary>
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
    /// Matched byte by byte, as ASCII, before and after the course data by readFrame.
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
    
    /// <summary>
    /// Declaration order is relied on: nGear indexes the N tables directly, and W52 onward count as
    /// wedges with index nGear - W52.
    /// </summary>
    public enum GEAR
    {
        W1, W3, W4, W5, W7, W9,
        U3, U4, U5,
        I3, I4, I5, I6, I7, I8, I9,
        PW, AW, SW,
        W52, W54, W56, W58, W60,
        PT
    }

    /// <summary>
    /// Cast to int as an index into the per-lie tables fVREFL, fSTAT_BOUND and fFRIC; OBRH..OBRK
    /// must stay adjacent for isEndStat.
    /// </summary>
    public enum STAT
    {
        NO, CP, PN, GR, GE, FW, TE, RH, DR, BE, BK, DB, TR, TK, WH, WE, LD, BG,
        OBRH, OBBK, OBWH, OBLD, OBBG, OBRK,
        OVXZ, OVY, BS
    }

    /// <summary>
    /// Course bytes map to these through TREEARY.
    /// </summary>
    public enum TREE
    {
        TRUNK, CONE, CYLINDER, SPHERE
    }

    /// <summary>
    /// Which tables drive the shot: the fGEAR_N_ clubs, the fGEAR_W_ wedges, or the putter.
    /// </summary>
    public enum SHOTTYPE
    {
        NORMAL, WEDGE, PUTT
    }

    /// <summary>
    /// The club, the drinks used on this shot and the ball.
    /// </summary>
    public class ShotSetting
    {
        public int nGearLvl;
        public int nGear;
        /// <summary>
        /// A drink counts as used when its value is greater than zero.
        /// </summary>
        public int nSPCL_PWER;
        public int nSPCL_HIGH;
        public int nSPCL_WIND;
        public int nSPCL_PWER_PLUS;
        public int nSPCL_HIGH_PLUS;
        public int nBallLvl;
    }

    /// <summary>
    /// Wind blowing toward fDir [deg] at fSpeed [m/s].
    /// </summary>
    public class WindParam
    {
        public float fDir;
        public float fSpeed;
    }

    public class PlayInfo
    {
        public ShotSetting sinfo = new ShotSetting();
        public Vector3 vBallPos;            // ball on the ground [m]
        public float fPower;                // power bar [%], 100 is a full swing
        public float fShotDir;              // [deg]
        public float fLRRange;              // -1 draw (curves left) .. 1 fade (curves right)
        public float fUDRange;              // -1 low and running .. 1 high and stopping
        public WindParam wind = new WindParam();
        public float fAlphaRngStt;          // direction scatter [deg]
        public float fAlphaRngEnd;
        public float fBetaRngStt;           // launch angle scatter [deg]
        public float fBetaRngEnd;
        public float fWRngStt;              // power scatter [%]
        public float fWRngEnd;
        public int nSeed;
    }

    public class BallPos
    {
        public float x;
        public float y;
        public float z;
        /// <summary>
        /// The STAT cast to int.
        /// </summary>
        public int st;

        public BallPos(Vector3 v, STAT s)
        {
            x = v.x;
            y = v.y;
            z = v.z;
            st = (int)s;
        }
    }

    public class PlayResult
    {
        public Vector3 vPos;
        public STAT st;
        public Vector3 vNormal;
        public float fCarry;                // [m], plane distance to the first landing
        public float fRun;                  // [m], plane distance from the first landing to the end
        public float fDistance;             // [m], plane distance from the start to the end
        public float fHeight;               // [m], highest point above the start
        public float fTime;                 // [s]
        public bool bCupIn;
        public bool bPinHit;
        public bool bTreeHit;
        public bool bAbort;
        /// <summary>
        /// Length of data.
        /// </summary>
        public int num;
        public BallPos[] data;
    }

    public class TreeParam
    {
        public TREE kind;
        public Vector3 vPos;                // base centre (a SPHERE's centre)
        public float fRadius;
        public float fHeight;
    }

    public class PlayCourse
    {
        public int nPar;
        public float fCupR;
        public Vector3 vPin;
        public Vector3[] vTee = new Vector3[2];     // front, back
        public float[] fShotDir = new float[2];
        public float[] fDistance = new float[2];
        public float fGridX;
        public float fGridZ;
        public float fGridSize;
        public int nGridX;
        public int nGridZ;
        public float[] fGround;             // [z * nGridX + x]
        public byte[] nStat;                // [z * (nGridX - 1) + x]
        public TreeParam[] tree;
        /// <summary>
        /// Height range over all grid points, set by setCollision; fMaxY sets calcShot's OVY
        /// ceiling.
        /// </summary>
        public float fMinY;
        public float fMaxY;
    }

    /// <summary>
    /// A ball's extras: power [%] added to the swing, scatter narrowing [%], wind cut [%], backspin
    /// added [%], and its kind flags.
    /// </summary>
    public class BallCapability
    {
        public float fPowerUp;
        public float fCtrl;
        public float fWindCut;
        public float fSpinUp;
        public int[] nKind;

        public BallCapability(float fPowerUp, float fCtrl, float fWindCut, float fSpinUp, int[] nKind)
        {
            this.fPowerUp = fPowerUp;
            this.fCtrl = fCtrl;
            this.fWindCut = fWindCut;
            this.fSpinUp = fSpinUp;
            this.nKind = nKind;
        }
    }

    /// <summary>
    /// Xorshift generator, so that the same seed gives the same shot on every platform.
    /// </summary>
    public class MyRandom
    {
        private uint nState;

        public MyRandom(int nSeed)
        {
            // Mixes the seed into the 32-bit state; xorshift never leaves an all-zero state, so a
            // zero result is replaced by a fixed nonzero one.
            nState = (uint)nSeed * 2654435761u ^ 0x9E3779B9u;
            if(nState == 0)
                nState = 0x6D2B79F5u;
        }

        public float Next()
        {
            nState ^= nState << 13;
            nState ^= nState >> 17;
            nState ^= nState << 5;
            // Keeps the top 24 bits and scales by 2^-24, giving values in [0, 1) that a float
            // holds exactly; a state of 0xFFFFFFFF gives 16777215/16777216.
            return (nState >> 8) * (1f / 16777216f);
        }

        public float Range(float fMin, float fMax)
        {
            // Uniform between the bounds, e.g. Range(-2, 2) with Next() = 0.75 gives 1; fMin
            // greater than fMax just reverses the span.
            return fMin + (fMax - fMin) * Next();
        }
    }

    /// <summary>
    /// Flying, rolling along the ground, or finished.
    /// </summary>
    private enum MOVE { FLY, ROLL, END }

    private const float fCD0 = 0.2f;            // drag coefficient without spin
    private const float fCDSPIN = 0.2f;         // drag added per spin ratio
    private const float fCLK = 0.5f;            // lift = fCLK * spin ratio ^ fCLPOW
    private const float fCLPOW = 0.45f;
    private const float fCLMAX = 0.42f;
    private const float fCMSPIN = 0.012f;       // spin-down torque per spin ratio
    private const float fTILTSCALE = 2.0f;      // spin axis tilt [deg] per fGEAR_N_LR_FADEDRAW degree
    private const float fPINRATTLE = 1.5f;      // a ball faster than this many capture speeds bounces out
    private const float fHIGHDRINK = 2.0f;      // loft added [deg]
    private const float fSPHIGHDRINK = 3.0f;
    private const float fWINDDRINK = 0.5f;      // share of the wind left
    private const float fROLLSTARTV = 0.4f;     // [m/s], a weaker rebound turns into rolling
    private const float fSPINBACK = 0.25f;      // share of the landing speed that backspin can reverse
    private const float fOVYMARGIN = 200f;      // [m] above the course's highest ground
    private const float fMAXTIME = 120f;        // [s]
    private const float fFRAMET = 1f / 30f;     // getResult's sampling [s]

    /// <summary>
    /// Guards play_result, bCalculating and the flags reset in setData and shot.
    /// </summary>
    private readonly object lockResult = new object();

    /// <summary>
    /// Starts with no course; wind and generator are replaced on every shot.
    /// </summary>
    public GolfEngine()
    {
        myRnd = new MyRandom(0);
        wind_param = new WindParam();
    }

    /// <summary>
    /// Reads the course (see the data format). On any error the engine keeps what it had.
    /// </summary>
    public bool setCollision(byte[] data)
    {
        if(data == null)
            return false;
        // play_course is assigned only at the end, after every check passes, so a rejected stream
        // leaves the previous course in place; of the reader's exceptions only
        // EndOfStreamException is caught.
        try {
            using(System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data, false))) {
                if(!readFrame(br, DataHeader))
                    return false;
                PlayCourse crs = new PlayCourse();
                // Field order after the header: par, cup radius, pin (x, y, z), then for the front
                // and back tee its position, shot direction and distance, then the grid origin x
                // and z, cell size and point counts.
                crs.nPar = br.ReadInt32();
                crs.fCupR = br.ReadSingle();
                crs.vPin = readVector(br);
                for(int i = 0; i < 2; i++) {
                    crs.vTee[i] = readVector(br);
                    crs.fShotDir[i] = br.ReadSingle();
                    crs.fDistance[i] = br.ReadSingle();
                }
                crs.fGridX = br.ReadSingle();
                crs.fGridZ = br.ReadSingle();
                crs.fGridSize = br.ReadSingle();
                crs.nGridX = br.ReadInt32();
                crs.nGridZ = br.ReadInt32();
                // !(fGridSize > 0f) also rejects NaN; at least 2×2 points are needed so that
                // getHeight always has a whole cell to read.
                if(!(crs.fGridSize > 0f) || float.IsInfinity(crs.fGridSize) || crs.nGridX < 2 || crs.nGridZ < 2 || crs.fCupR < 0f)
                    return false;
                // Counted in long so large grids cannot overflow int; e.g. 3×4 points give 12
                // heights (48 bytes) and 2×3 = 6 stat bytes.
                long nPoint = (long)crs.nGridX * crs.nGridZ;
                long nCell = (long)(crs.nGridX - 1) * (crs.nGridZ - 1);
                long nRest = data.Length - br.BaseStream.Position;
                // Checks that the stream holds heights, stat bytes, tree count and footer before
                // allocating, so a bad header cannot request a huge array.
                if(nPoint * 4 + nCell + 4 + DataFooter.Length > nRest)
                    return false;
                crs.fGround = new float[nPoint];
                crs.fMinY = float.MaxValue;
                crs.fMaxY = float.MinValue;
                for(long i = 0; i < nPoint; i++) {
                    // Heights must be finite; fMinY and fMaxY track their range as they are read.
                    float h = br.ReadSingle();
                    if(float.IsNaN(h) || float.IsInfinity(h))
                        return false;
                    crs.fGround[i] = h;
                    crs.fMinY = Mathf.Min(crs.fMinY, h);
                    crs.fMaxY = Mathf.Max(crs.fMaxY, h);
                }
                crs.nStat = br.ReadBytes((int)nCell);
                // Every stat byte must index STATARY, which getHeight uses without further checks.
                for(int i = 0; i < crs.nStat.Length; i++) {
                    if(crs.nStat[i] >= STATARY.Length)
                        return false;
                }
                int nTree = br.ReadInt32();
                nRest = data.Length - br.BaseStream.Position;
                // Each tree record is 21 bytes (kind byte, three position floats, radius, height),
                // and the rest of the stream must match exactly, so extra or missing bytes reject
                // the course.
                if(nTree < 0 || (long)nTree * 21 + DataFooter.Length != nRest)
                    return false;
                crs.tree = new TreeParam[nTree];
                for(int i = 0; i < nTree; i++) {
                    TreeParam t = new TreeParam();
                    int nKind = br.ReadByte();
                    // The kind byte must index TREEARY.
                    if(nKind >= TREEARY.Length)
                        return false;
                    t.kind = TREEARY[nKind];
                    t.vPos = readVector(br);
                    t.fRadius = br.ReadSingle();
                    t.fHeight = br.ReadSingle();
                    crs.tree[i] = t;
                }
                if(!readFrame(br, DataFooter))
                    return false;
                play_course = crs;
                return true;
            }
        }
        catch(System.IO.EndOfStreamException) {
            return false;
        }
    }

    private static bool readFrame(System.IO.BinaryReader br, char[] frame)
    {
        // ReadBytes returns fewer bytes at the end of the stream instead of throwing, hence the
        // length check.
        byte[] b = br.ReadBytes(frame.Length);
        if(b.Length != frame.Length)
            return false;
        for(int i = 0; i < frame.Length; i++) {
            if(b[i] != (byte)frame[i])
                return false;
        }
        return true;
    }

    private static Vector3 readVector(System.IO.BinaryReader br)
    {
        // Reads x, y, z in that order as little-endian floats.
        float x = br.ReadSingle();
        float y = br.ReadSingle();
        float z = br.ReadSingle();
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Keeps the shot's settings if its club, gear level and ball have table entries, and clears
    /// the last result.
    /// </summary>
    public bool setData(PlayInfo inf)
    {
        if(inf == null || inf.sinfo == null)
            return false;
        ShotSetting s = inf.sinfo;
        // nGearLvl only gets a lower bound here; the switch below checks it against the tables
        // that shot type reads.
        if(s.nGear < 0 || s.nGear >= GEARARY.Length || s.nGearLvl < 0)
            return false;
        if(s.nBallLvl < 0 || s.nBallLvl >= BALL_CAPA.Length)
            return false;
        // Each type is checked the way calcShot indexes it: NORMAL by [level][nGear], WEDGE by
        // [level][nGear - W52], PUTT by fPUTTPOWXY[level].
        switch(getShotType(s.nGear)) {
        case SHOTTYPE.NORMAL:
            if(s.nGearLvl >= fGEAR_N_SPEED.Length || s.nGear >= fGEAR_N_SPEED[s.nGearLvl].Length)
                return false;
            break;
        case SHOTTYPE.WEDGE:
            if(s.nGearLvl >= fGEAR_W_SPEED.Length || s.nGear - (int)GEAR.W52 >= fGEAR_W_SPEED[s.nGearLvl].Length)
                return false;
            break;
        default:
            if(s.nGearLvl >= fPUTTPOWXY.Length)
                return false;
            break;
        }
        // Resets the test and abort flags, so setShotTest must come after setData; clearing
        // play_result makes getResult return null until the next shot ends.
        lock(lockResult) {
            play_info = inf;
            play_result = null;
            bShotTest = false;
            bShotAbort = false;
        }
        return true;
    }

    private SHOTTYPE getShotType(int nGear)
    {
        // GEARARY is checked first, so a putter is recognised wherever it sits; every other index
        // at or past W52 counts as a wedge.
        if(GEARARY[nGear] == GEAR.PT)
            return SHOTTYPE.PUTT;
        if(nGear >= (int)GEAR.W52)
            return SHOTTYPE.WEDGE;
        return SHOTTYPE.NORMAL;
    }

    public void setShotTest()
    {
        bShotTest = true;
    }

    /// <summary>
    /// Called from another thread; the running shot stops at its next step.
    /// </summary>
    public void setShotAbort()
    {
        // Pairs with the Volatile.Read at the top of each step in calcShot.
        System.Threading.Volatile.Write(ref bShotAbort, true);
    }

    public PlayResult getResult()
    {
        PlayResult full;
        lock(lockResult) {
            // Null while a shot is running or before any result exists.
            if(bCalculating || play_result == null)
                return null;
            full = play_result;
        }
        // A shallow copy: the BallPos objects are shared with the full result; only the data array
        // is new.
        PlayResult res = copyResult(full);
        List<BallPos> lst = new List<BallPos>();
        int nLast = full.data.Length - 1;
        for(int k = 0; ; k++) {
            // Picks sample k × fFRAMET / fT rounded to nearest; if fFRAMET were ten times fT,
            // samples 0, 10, 20, … are taken. It stops before the last index, which is appended
            // once below so the end position is always included.
            int i = (int)(k * fFRAMET / fT + 0.5f);
            if(i >= nLast)
                break;
            lst.Add(full.data[i]);
        }
        lst.Add(full.data[nLast]);
        res.data = lst.ToArray();
        res.num = res.data.Length;
        return res;
    }

    public PlayResult getResultFull()
    {
        // Returns the stored object itself, every step included, not a copy.
        lock(lockResult) {
            if(bCalculating || play_result == null)
                return null;
            return play_result;
        }
    }

    private static PlayResult copyResult(PlayResult src)
    {
        // Copies field by field; data still refers to src's array, which getResult then replaces.
        PlayResult res = new PlayResult();
        res.vPos = src.vPos;
        res.st = src.st;
        res.vNormal = src.vNormal;
        res.fCarry = src.fCarry;
        res.fRun = src.fRun;
        res.fDistance = src.fDistance;
        res.fHeight = src.fHeight;
        res.fTime = src.fTime;
        res.bCupIn = src.bCupIn;
        res.bPinHit = src.bPinHit;
        res.bTreeHit = src.bTreeHit;
        res.bAbort = src.bAbort;
        res.num = src.num;
        res.data = src.data;
        return res;
    }

    public void getPinpos(ref Vector3 pos)
    {
        // pos is left as it was when no course is loaded.
        if(play_course != null)
            pos = play_course.vPin;
    }

    public float getCupRadius()
    {
        return play_course != null ? play_course.fCupR : 0f;
    }

    public Vector3 getTee(bool front)
    {
        return play_course != null ? play_course.vTee[front ? 0 : 1] : Vector3.zero;
    }

    public int getPar()
    {
        return play_course != null ? play_course.nPar : 0;
    }

    public float getShotDir(bool front)
    {
        return play_course != null ? play_course.fShotDir[front ? 0 : 1] : 0f;
    }

    public TreeParam[] getTree()
    {
        // A fresh empty array without a course; otherwise the course's own array.
        return play_course != null ? play_course.tree : new TreeParam[0];
    }

    public float getDistance(bool front)
    {
        return play_course != null ? play_course.fDistance[front ? 0 : 1] : 0f;
    }

    public PlayCourse getCourseData()
    {
        return play_course;
    }

    /// <summary>
    /// Ground height and normal under (pos.x, pos.z), interpolated within the cell, and the cell's
    /// STAT. Outside the grid: OVXZ, and pos and normal are left as they were.
    /// </summary>
    public STAT getHeight(ref Vector3 pos, ref Vector3 normal)
    {
        PlayCourse crs = play_course;
        if(crs == null)
            return STAT.OVXZ;
        // Grid coordinates in cells: fGridX 0, fGridSize 2 and pos.x 3 give fU 1.5, halfway into
        // cell 1. A NaN coordinate fails every comparison below and returns OVXZ.
        float fU = (pos.x - crs.fGridX) / crs.fGridSize;
        float fV = (pos.z - crs.fGridZ) / crs.fGridSize;
        if(!(fU >= 0f && fV >= 0f && fU <= crs.nGridX - 1 && fV <= crs.nGridZ - 1))
            return STAT.OVXZ;
        // A point exactly on the far edge (fU = nGridX - 1) falls into the last cell with a
        // fraction of 1 instead of into a cell past the grid.
        int nX = Mathf.Min((int)fU, crs.nGridX - 2);
        int nZ = Mathf.Min((int)fV, crs.nGridZ - 2);
        fU -= nX;
        fV -= nZ;
        int nW = crs.nGridX;
        float h00 = crs.fGround[nZ * nW + nX];
        float h10 = crs.fGround[nZ * nW + nX + 1];
        float h01 = crs.fGround[(nZ + 1) * nW + nX];
        float h11 = crs.fGround[(nZ + 1) * nW + nX + 1];
        // Bilinear blend of the four corner heights; with fU 0.5 and fV 0 it is the mean of h00
        // and h10.
        pos.y = (h00 * (1f - fU) + h10 * fU) * (1f - fV) + (h01 * (1f - fU) + h11 * fU) * fV;
        // Slopes dh/dx and dh/dz of that blend; (-dh/dx, 1, -dh/dz) is perpendicular to the
        // surface, so a rise of 1 m per metre along x tilts the normal 45° toward -x.
        float fDX = ((h10 - h00) * (1f - fV) + (h11 - h01) * fV) / crs.fGridSize;
        float fDZ = ((h01 - h00) * (1f - fU) + (h11 - h10) * fU) / crs.fGridSize;
        normal = new Vector3(-fDX, 1f, -fDZ).normalized;
        // setCollision has checked that the cell's stat byte lies within STATARY.
        return STATARY[crs.nStat[nZ * (nW - 1) + nX]];
    }

    /// <summary>
    /// The ground that a shot meets: the course, or a flat fairway for the test shot.
    /// </summary>
    private STAT getGround(bool bTest, ref Vector3 pos, ref Vector3 normal)
    {
        // The test shot ignores the course entirely, even when one is loaded.
        if(bTest) {
            pos.y = 0f;
            normal = Vector3.up;
            return STAT.FW;
        }
        return getHeight(ref pos, ref normal);
    }

    /// <summary>
    /// A 13-point power curve read at power [%]: point i sits at 120 - 10 i %; beyond the ends the
    /// nearest two points are extended.
    /// </summary>
    private static float readCurve(float[] curve, float fPow)
    {
        // fPow 95 gives fPos 2.5, n 2 and fR 0.5: halfway between curve[2] and curve[3]. Above 120
        // %, fPos is negative, n clamps to 0 and fR < 0, extrapolating from the first two points.
        float fPos = (120f - fPow) / 10f;
        int n = Mathf.Clamp((int)Mathf.Floor(fPos), 0, curve.Length - 2);
        float fR = fPos - n;
        // Past the last point, i.e. power below 120 - 10 × (curve.Length - 1) %, the result is 0.
        if(fPos > curve.Length - 1)
            return 0f;
        return curve[n] + (curve[n + 1] - curve[n]) * fR;
    }

    private static float stepRow(float[][] rows, float fPos, int nCol)
    {
        // Clamped to the table, so positions past either end read the first or last row; rows
        // needs at least two entries. fPos 1.25 gives row 1 plus a quarter of the step to row 2 in
        // column nCol.
        fPos = Mathf.Clamp(fPos, 0f, rows.Length - 1);
        int n = Mathf.Min((int)fPos, rows.Length - 2);
        float fR = fPos - n;
        return rows[n][nCol] + (rows[n + 1][nCol] - rows[n][nCol]) * fR;
    }

    /// <summary>
    /// The fGEAR_N_CARRYRUN / fGEAR_N_RUN row of a club: club number nGear + 1 is looked up in
    /// GEAR_N_IDX and the first entry that reaches it gives the row.
    /// </summary>
    private int getCarryRunRow(int nGear)
    {
        // nGear 9 gives club number 10, and the first GEAR_N_IDX entry reaching 10 is 11, at index
        // 9; numbers above the last entry use the last row.
        int nNo = nGear + 1;
        for(int i = 0; i < GEAR_N_IDX.Length; i++) {
            if(GEAR_N_IDX[i] >= nNo)
                return i;
        }
        return GEAR_N_IDX.Length - 1;
    }

    /// <summary>
    /// Runs the shot that setData (and setShotTest) set up; GEngine calls it on a pool thread, or
    /// directly for the test shot.
    /// </summary>
    public void shot()
    {
        lock(lockResult) {
            // bCalculating hides any stale result from getResult while calcShot runs.
            bCalculating = true;
            play_result = null;
        }
        PlayResult res = null;
        try {
            res = calcShot();
        }
        finally {
            // Runs even if calcShot throws: the result is then null and the exception still
            // propagates; a pending abort is always cleared.
            lock(lockResult) {
                play_result = res;
                bCalculating = false;
                bShotAbort = false;
            }
        }
    }

    private PlayResult calcShot()
    {
        // Works on the PlayInfo and test flag captured here for the whole shot.
        PlayInfo inf = play_info;
        ShotSetting s = inf.sinfo;
        bool bTest = bShotTest;
        int nGear = s.nGear;
        int nLvl = s.nGearLvl;
        TypeShot = getShotType(nGear);
        BallCapability ball = BALL_CAPA[s.nBallLvl];
        // A fresh generator per shot: the same nSeed and settings give the same draws and so the
        // same path.
        myRnd = new MyRandom(inf.nSeed);
        calc_loop_cnt = 0;
        playData = new List<BallPos>();

        // Wind, weakened by the wind drink and the ball.
        wind_param = new WindParam();
        // E.g. 10 m/s with fWindCut 20 gives 8 m/s, and the wind drink halves that to 4 m/s; the
        // test shot has no wind.
        if(!bTest && inf.wind != null) {
            wind_param.fDir = inf.wind.fDir;
            wind_param.fSpeed = inf.wind.fSpeed * (1f - ball.fWindCut / 100f);
            if(s.nSPCL_WIND > 0)
                wind_param.fSpeed *= fWINDDRINK;
        }
        float fWR = wind_param.fDir * Mathf.Deg2Rad;
        // 0° blows toward +z and 90° toward +x, the same convention the shot direction uses below.
        Vector3 vWind = new Vector3(Mathf.Sin(fWR), 0f, Mathf.Cos(fWR)) * wind_param.fSpeed;

        // The test shot is a straight full swing from the origin with no scatter, treated as a tee
        // shot on flat fairway.
        Vector3 vStart = bTest ? Vector3.zero : inf.vBallPos;
        float fDir = bTest ? 0f : inf.fShotDir;
        float fPow = bTest ? 100f : inf.fPower;
        float fLR = bTest ? 0f : Mathf.Clamp(inf.fLRRange, -1f, 1f);
        float fUD = bTest ? 0f : Mathf.Clamp(inf.fUDRange, -1f, 1f);
        // fCtrl 30 keeps 70 % of each scatter range; fCtrl 100 or more removes scatter.
        float fScatter = bTest ? 0f : 1f - Mathf.Clamp01(ball.fCtrl / 100f);

        Vector3 vPos = vStart;
        Vector3 vNorm = Vector3.up;
        STAT stLie = bTest ? STAT.TE : getHeight(ref vPos, ref vNorm);
        // getHeight overwrote y, so vPos is reset: the start keeps the height given in vBallPos.
        vPos = vStart;
        playData.Add(new BallPos(vStart, stLie));

        // Power: drinks and the ball add to the bar, the lie's W range scatters it.
        float fUp = 1f;
        if(s.nSPCL_PWER > 0)
            fUp += ConstData.UPPOWERDRINK;
        if(s.nSPCL_PWER_PLUS > 0)
            fUp += ConstData.UPSPPOWERDRINK;
        // fPow 100, fUp 1 and fPowerUp 5 give 105; a W draw of 1 with fScatter 0.7 then multiplies
        // by 1.007, giving 105.735.
        fPow *= fUp * (1f + ball.fPowerUp / 100f);
        fPow *= 1f + myRnd.Range(inf.fWRngStt, inf.fWRngEnd) * fScatter / 100f;
        fPow = Mathf.Max(fPow, 0f);
        // The three draws come in a fixed order (power, direction, loft); reordering them changes
        // every seeded shot.
        float fDirRnd = myRnd.Range(inf.fAlphaRngStt, inf.fAlphaRngEnd) * fScatter;
        float fLoftRnd = myRnd.Range(inf.fBetaRngStt, inf.fBetaRngEnd) * fScatter;

        float fSpeed, fLoft, fSpin, fGearBound, fBoundPow;
        float fBite, fSpinKeep, fLift, fRunScale;
        float[] run;
        float fTilt = 0f;
        if(TypeShot == SHOTTYPE.PUTT) {
            run = fGEAR_PUTT_RUN;
            // Putts take their speed straight from fPUTTPOWXY at the given power, with no loft,
            // spin or bounce, and start rolling.
            fSpeed = fPUTTPOWXY[nLvl] * fPow / 100f;
            fLoft = 0f;
            fSpin = 0f;
            fGearBound = 0f;
            fBoundPow = 0f;
            fBite = 0f;
            fSpinKeep = 0f;
            fLift = 0f;
            fRunScale = 1f;
        }
        else {
            float[] carry;
            float fCurve;
            if(TypeShot == SHOTTYPE.NORMAL) {
                int nRow = getCarryRunRow(nGear);
                carry = fGEAR_N_CARRYRUN[nRow];
                run = fGEAR_N_RUN[nRow];
                // Normal clubs read the per-level tables by raw nGear and the carry/run rows
                // through getCarryRunRow.
                fSpeed = fGEAR_N_SPEED[nLvl][nGear];
                fLoft = fGEAR_N_LOFT[nLvl][nGear];
                fSpin = fGEAR_N_SPIN[nLvl][nGear];
                fGearBound = fGEAR_N_BOUND[nLvl][nGear];
                fCurve = readCurve(fGEAR_N_POWER[nLvl][nGear], fPow);
                fBoundPow = readCurve(fGEAR_F_BOUND[nLvl][nGear], fPow) / 100f;
            }
            else {
                int nW = nGear - (int)GEAR.W52;
                // Spreads a level's wedges over the three fGEAR_W_ rows: with five wedges at a
                // level, nW 0..4 maps to rows 0, 0, 1, 1, 2.
                int nRow = nW * fGEAR_W_CARRYRUN.Length / fGEAR_W_SPEED[nLvl].Length;
                carry = fGEAR_W_CARRYRUN[nRow];
                run = fGEAR_W_RUN[nRow];
                fSpeed = fGEAR_W_SPEED[nLvl][nW];
                fLoft = fGEAR_W_LOFT[nLvl][nW];
                fSpin = fGEAR_W_SPIN[nLvl][nW];
                fGearBound = fGEAR_W_BOUND[nLvl][nW];
                fCurve = readCurve(fGEAR_W_POWER[nLvl][nW], fPow);
                fBoundPow = 1f;
            }
            // fCurve is a percentage of the club's speed, read at the bar power.
            fSpeed *= fCurve / 100f;

            // Up/down shaping: fUD_CARRY_RUN's (carry, run) pair, 15/15 in the middle, shifts the
            // loft (carry[2] deg per point), the spin (carry[3]) and the run (carry[4]).
            float[][] ud = fUD_CARRY_RUN[Mathf.Min(nLvl, fUD_CARRY_RUN.Length - 1)];
            // fUD from -1 to 1 maps onto 0..ud.Length - 1, so 0 reads the middle row.
            float fUDPos = (fUD + 1f) * 0.5f * (ud.Length - 1);
            float fUDC = stepRow(ud, fUDPos, 0);
            float fUDR = stepRow(ud, fUDPos, 1);
            float fUDMid = stepRow(ud, (ud.Length - 1) * 0.5f, 0);
            // fUDD is the carry-minus-run shift over twice the middle carry. A pair (20, 10) with
            // a middle of 15 gives a shift of 10 and fUDD 1/3; with carry row 0 the loft rises 10
            // × 0.11 = 1.1°, the spin by 1/3 × 0.12 = 4 %, and fRunScale is 1 - 1/3 × 0.5 × 0.5 ≈
            // 0.917.
            float fUDD = (fUDC - fUDR) / (fUDMid + fUDMid);
            fLoft += (fUDC - fUDR) * carry[2];
            fSpin *= 1f + fUDD * carry[3];
            // The 0.1 floor keeps fRunScale positive, since fRollFric divides by its square root.
            fRunScale = Mathf.Max(0.1f, 1f - fUDD * carry[4] * 0.5f);

            if(s.nSPCL_HIGH > 0)
                fLoft += fHIGHDRINK;
            if(s.nSPCL_HIGH_PLUS > 0)
                fLoft += fSPHIGHDRINK;
            fLoft += fLoftRnd;
            fSpin *= 1f + ball.fSpinUp / 100f;
            // These feed the bounce's backspin bite, the share of spin kept at each bounce and the
            // scale on the lift coefficient.
            fBite = carry[0];
            fSpinKeep = carry[1];
            fLift = carry[5];

            // Fade and draw: the bar's left/right plus the club's own bias (GEAR_N_FD_IDX; none on
            // the straight test shot) pick a level; fGEAR_N_DIR_FADEDRAW turns the start away and
            // fGEAR_N_LR_FADEDRAW tilts the spin axis so that the ball curves back.
            float fFD = fLR * fGEAR_N_LR_FADEDRAW.Length;
            if(!bTest && nGear < GEAR_N_FD_IDX.Length)
                fFD += GEAR_N_FD_IDX[nGear];
            fFD = Mathf.Clamp(fFD, -fGEAR_N_LR_FADEDRAW.Length, fGEAR_N_LR_FADEDRAW.Length);
            float fLevel = Mathf.Abs(fFD);
            if(fLevel > 0f) {
                // An nGear beyond the direction table's columns reads its last column; wedges pass
                // through this block as well.
                int nCurveGear = Mathf.Min(nGear, fGEAR_N_DIR_FADEDRAW[0].Length - 1);
                float fLRDeg = 0f, fDirDeg = 0f;
                // Level i + 1 corresponds to table entry i: level 2.4 gives nL 2 and fR 0.4,
                // blending entries 1 and 2; level 0.5 blends from zero to entry 0 by half.
                int nL = Mathf.Min((int)Mathf.Ceil(fLevel), fGEAR_N_LR_FADEDRAW.Length) - 1;
                float fR = fLevel - nL;
                float fLR0 = nL == 0 ? 0f : fGEAR_N_LR_FADEDRAW[nL - 1];
                float fDir0 = nL == 0 ? 0f : readCurve(fGEAR_N_DIR_FADEDRAW[nL - 1][nCurveGear], fPow);
                fLRDeg = fLR0 + (fGEAR_N_LR_FADEDRAW[nL] - fLR0) * fR;
                fDirDeg = fDir0 + (readCurve(fGEAR_N_DIR_FADEDRAW[nL][nCurveGear], fPow) - fDir0) * fR;
                // With fFD > 0 the start turns to a larger fDir, toward vRight, and the negative
                // tilt gives the lift a part toward -vRight, so the flight bends back; fFD < 0
                // mirrors this.
                fTilt = -Mathf.Sign(fFD) * fLRDeg * fTILTSCALE;
                fDir += Mathf.Sign(fFD) * fDirDeg;
            }
        }
        // Direction scatter applies to putts too.
        fDir += fDirRnd;

        float fDR = fDir * Mathf.Deg2Rad;
        float fLR2 = fLoft * Mathf.Deg2Rad;
        // vRight is vFwd turned 90° clockwise seen from above: at fDir 0, vFwd is +z and vRight is
        // +x.
        Vector3 vFwd = new Vector3(Mathf.Sin(fDR), 0f, Mathf.Cos(fDR));
        Vector3 vRight = new Vector3(Mathf.Cos(fDR), 0f, -Mathf.Sin(fDR));
        float fTR = fTilt * Mathf.Deg2Rad;
        // Untilted, the axis is -vRight, and axis × velocity points straight up for a ball moving
        // forward (backspin lift); a tilt leans that lift sideways.
        Vector3 vAxis = -vRight * Mathf.Cos(fTR) + Vector3.up * Mathf.Sin(fTR);
        Vector3 vVel = (vFwd * Mathf.Cos(fLR2) + Vector3.up * Mathf.Sin(fLR2)) * fSpeed;
        // Converts revolutions per minute to rad/s: 3000 gives about 314.2.
        float fOmega = fSpin * 2f * Mathf.PI / 60f;

        float fBallR = fBALLREALD * 0.5f;
        float fArea = Mathf.PI * fBallR * fBallR;
        // Drag and lift accelerations are fK × coefficient × speed²; with the 42.7 mm ball fK ≈
        // 0.5 × 1.205 × 0.001432 / 0.0453 ≈ 0.0190.
        float fK = 0.5f * fRO * fArea / fBALLWEIGHT;
        float fGrav = -fGRV;

        PlayResult res = new PlayResult();
        PlayCourse crs = bTest ? null : play_course;
        // OVY ceiling: fOVYMARGIN above the highest course point, or above the start on the test
        // shot.
        float fTopY = crs != null ? crs.fMaxY + fOVYMARGIN : vStart.y + fOVYMARGIN;
        MOVE move = MOVE.FLY;
        if(TypeShot == SHOTTYPE.PUTT) {
            move = MOVE.ROLL;
            vVel = vFwd * fSpeed;
        }
        else if(stLie == STAT.TE) {
            // fMaxY starts at vStart.y, so this raise shows up in fHeight.
            vPos.y += fTEEUP;
        }
        STAT stEnd = STAT.NO;
        // Putts count as landed from the start, so their carry is 0 and all their distance is run.
        bool bLanded = TypeShot == SHOTTYPE.PUTT;
        Vector3 vLand = vStart;
        float fMaxY = vStart.y;
        int nBound = 0;
        bool bLipOut = false;
        float fTime = 0f;
        float fDt = fT;
        float fSlope = run[4];
        // Larger run[2] and fRunScale mean less rolling friction: run[2] 1.799 with fRunScale 1
        // gives about 0.746; run[2] is floored at 0.05.
        float fRollFric = 1f / Mathf.Sqrt(Mathf.Max(run[2], 0.05f) * fRunScale);
        // The friction unit that fFRIC is divided by at a bounce.
        float fGrip0 = fDEFAULTT * fGrav;

        while(move != MOVE.END) {
            calc_loop_cnt++;
            fTime += fDt;
            STAT stNow = STAT.NO;
            // An abort ends on the ground's stat when rolling, or NO in flight, and marks the
            // result with bAbort.
            if(System.Threading.Volatile.Read(ref bShotAbort)) {
                res.bAbort = true;
                stEnd = move == MOVE.FLY ? STAT.NO : getGround(bTest, ref vPos, ref vNorm);
                break;
            }
            if(move == MOVE.FLY) {
                // Aerodynamics use the air-relative velocity, so wind against the ball raises drag
                // and lift.
                Vector3 vRel = vVel - vWind;
                float fVR = vRel.magnitude;
                Vector3 vAcc = new Vector3(0f, fGRV, 0f);
                if(fVR > 0.01f) {
                    // Spin ratio rω/v: 314.2 rad/s at 60 m/s gives 0.112, so Cd ≈ 0.222 and Cl ≈
                    // min(0.42, 0.5 × 0.112^0.45 ≈ 0.19) × fLift. Below 0.01 m/s relative speed
                    // only gravity acts.
                    float fS = fBallR * fOmega / fVR;
                    float fCd = fCD0 + fCDSPIN * fS;
                    float fCl = Mathf.Min(fCLMAX, fCLK * Mathf.Pow(fS, fCLPOW)) * fLift;
                    // Drag opposes vRel with size fK × Cd × v², about 15.3 m/s² in the example
                    // above; the lift is perpendicular to both the spin axis and vRel.
                    vAcc += vRel * (-fK * fCd * fVR);
                    Vector3 vL = Vector3.Cross(vAxis, vRel);
                    if(vL.sqrMagnitude > 1e-8f)
                        vAcc += vL.normalized * (fK * fCl * fVR * fVR);
                    float fTorque = 0.5f * fRO * fArea * fVR * fVR * fBallR * fCMSPIN * fS;
                    // Aerodynamic torque slows the spin every step; ω never goes below zero.
                    fOmega = Mathf.Max(0f, fOmega - fTorque / fBALLI * fDt);
                }
                // Velocity is updated before position (semi-implicit Euler), so the new velocity
                // moves the ball in this step.
                vVel += vAcc * fDt;
                vPos += vVel * fDt;
                fMaxY = Mathf.Max(fMaxY, vPos.y);
                if(vPos.y > fTopY) {
                    stEnd = STAT.OVY;
                    break;
                }
                // Trees and pin may move the ball and change its velocity before the ground test;
                // a pin contact wins stNow over a tree.
                int nTree = hitTree(crs, ref vPos, ref vVel, fBallR);
                if(nTree != 0) {
                    res.bTreeHit = true;
                    stNow = nTree > 0 ? STAT.TK : STAT.TR;
                }
                if(hitPin(crs, ref vPos, ref vVel, fBallR)) {
                    res.bPinHit = true;
                    stNow = STAT.PN;
                }
                // The ground is probed on a copy so vPos keeps its height; leaving the grid ends
                // the shot as OVXZ.
                Vector3 vG = vPos;
                STAT stG = getGround(bTest, ref vG, ref vNorm);
                if(stG == STAT.OVXZ) {
                    stEnd = STAT.OVXZ;
                    break;
                }
                if(vPos.y <= vG.y) {
                    vPos.y = vG.y;
                    // The first ground contact fixes vLand, the end of the carry.
                    if(!bLanded) {
                        bLanded = true;
                        vLand = vPos;
                    }
                    if(isEndStat(stG)) {
                        stEnd = stG;
                        break;
                    }
                    // In flight, only a ground contact can sink the ball; the capture test uses
                    // horizontal speed.
                    if(dropInCup(crs, vPos, vVel)) {
                        stEnd = STAT.CP;
                        break;
                    }
                    // Bounce: the normal part rebounds (lie and club), the tangential part loses
                    // grip and backspin bite; a weak or late rebound turns into rolling.
                    float fVn = -Vector3.Dot(vVel, vNorm);
                    // fVn is the speed into the ground; adding it back along the normal leaves
                    // vTan, the motion along the surface.
                    if(fVn < 0f)
                        fVn = 0f;
                    Vector3 vTan = vVel + vNorm * fVn;
                    float fVt = vTan.magnitude;
                    int nSt = (int)stG;
                    // fE averages the lie's and club's rebound and scales it by the lie, the power
                    // curve (1 for wedges) and run[3]; the per-lie tables are indexed by STAT's
                    // order.
                    float fE = 0.5f * (fVREFL[nSt] + fGearBound) * fSTAT_BOUND[nSt] * fBoundPow * run[3];
                    float fGrip = fFRIC[nSt] / fGrip0;
                    // Friction impulse: tangential speed drops by grip × (1 + fE) × fVn, but this
                    // step alone cannot take it below zero.
                    float fNew = fVt - Mathf.Min(fVt, fGrip * (1f + fE) * fVn);
                    fNew *= run[0];
                    // Backspin bite subtracts a speed from rω, weaker on low-grip lies, and can
                    // make fNew negative: the ball then moves back along vTan, by at most
                    // fSPINBACK of the incoming tangential speed.
                    fNew -= fBite * run[1] * fBallR * fOmega * Mathf.Min(1f, fGrip * 10f);
                    fNew = Mathf.Max(fNew, -fSPINBACK * fVt);
                    fOmega *= fSpinKeep;
                    // With no tangential motion the new speed is applied along vFwd.
                    vVel = (fVt > 1e-4f ? vTan / fVt : vFwd) * fNew;
                    nBound++;
                    float fUpV = fVn * fE;
                    // A rebound continues the flight only if its upward speed exceeds fROLLSTARTV
                    // and no more than run[5] + 1 bounces have happened; run[5] 3 allows up to 4.
                    if(fUpV > fROLLSTARTV && nBound <= (int)run[5] + 1)
                        vVel += vNorm * fUpV;
                    else
                        move = MOVE.ROLL;
                    stNow = stG;
                }
            }
            else {
                // Rolling: slope pull (run[4]) against the lie's friction, eased by the club's run.
                Vector3 vG = vPos;
                // Rolling reads the ground at the current spot first, so a water or OB lie ends
                // the shot before the ball moves on.
                STAT stG = getGround(bTest, ref vG, ref vNorm);
                if(stG == STAT.OVXZ) {
                    stEnd = STAT.OVXZ;
                    break;
                }
                if(isEndStat(stG)) {
                    stEnd = stG;
                    break;
                }
                // bLipOut, set by a hard pin strike, blocks the cup until the ball is back outside
                // the cup radius.
                if(bLipOut)
                    bLipOut = crs != null && planeDistance(vPos, crs.vPin) < crs.fCupR;
                if(!bLipOut && dropInCup(crs, vPos, vVel)) {
                    stEnd = STAT.CP;
                    break;
                }
                int nSt = (int)stG;
                Vector3 vGr = new Vector3(0f, fGRV, 0f);
                // Gravity's part along the surface, scaled by run[4]; on flat ground it is zero.
                Vector3 vPull = (vGr - vNorm * Vector3.Dot(vGr, vNorm)) * fSlope;
                // Lies without friction of their own (NO, TE, BS) roll as fairway.
                float fFric = (fFRIC[nSt] > 0f ? fFRIC[nSt] : fFRIC[(int)STAT.FW]) / fDEFAULTT * fRollFric * vNorm.y;
                // Drops velocity into or out of the surface so the ball follows the ground.
                vVel = vVel - vNorm * Vector3.Dot(vVel, vNorm);
                vVel += vPull * fDt;
                float fV = vVel.magnitude;
                // If friction can absorb the speed within this step the ball stops; the shot ends
                // only if friction also beats the slope pull, otherwise the pull restarts it next
                // step.
                if(fV <= fFric * fDt) {
                    vVel = Vector3.zero;
                    if(vPull.magnitude <= fFric) {
                        stEnd = stG;
                        break;
                    }
                }
                else {
                    // Otherwise the speed falls by fFric × dt, keeping its direction.
                    vVel -= vVel * (fFric * fDt / fV);
                }
                vPos += vVel * fDt;
                // While rolling only a trunk sets bTreeHit; a crown still slows the ball.
                if(hitTree(crs, ref vPos, ref vVel, fBallR) > 0) {
                    res.bTreeHit = true;
                }
                // Horizontal speed before the pin contact, which decides a lip-out.
                float fHit = new Vector3(vVel.x, 0f, vVel.z).magnitude;
                if(hitPin(crs, ref vPos, ref vVel, fBallR)) {
                    res.bPinHit = true;
                    // Struck hard, the pin throws the ball back out over the lip.
                    if(fHit > fSTAT_BOUND[(int)STAT.CP] * fPINRATTLE)
                        bLipOut = true;
                }
                Vector3 vG2 = vPos;
                STAT stG2 = getGround(bTest, ref vG2, ref vNorm);
                if(stG2 == STAT.OVXZ) {
                    stEnd = STAT.OVXZ;
                    break;
                }
                // Pin and trunk contacts can move the ball sideways, so the ground is read again
                // at the new spot before snapping to it.
                vPos.y = vG2.y;
                stNow = stG2;
            }
            // After fMAXTIME the shot ends as NO while flying, or on the current lie otherwise.
            if(fTime >= fMAXTIME) {
                stEnd = move == MOVE.FLY ? STAT.NO : stNow;
                break;
            }
            // One sample per completed step; the start sample was added before the loop and the
            // final one is added after it.
            playData.Add(new BallPos(vPos, stNow));
        }

        if(stEnd == STAT.CP) {
            // A holed ball ends at the pin position with an upward normal.
            vPos = crs.vPin;
            vNorm = Vector3.up;
            res.bCupIn = true;
        }
        else if(stEnd != STAT.OVXZ && stEnd != STAT.OVY && move != MOVE.FLY) {
            // Settles the final height on the ground unless the ball left the grid, rose above the
            // ceiling or was still in the air.
            Vector3 vG = vPos;
            if(getGround(bTest, ref vG, ref vNorm) != STAT.OVXZ)
                vPos.y = vG.y;
        }
        // With no landing, e.g. a flight ended by OVXZ or OVY, the whole distance counts as carry
        // and the run is 0.
        if(!bLanded)
            vLand = vPos;
        playData.Add(new BallPos(vPos, stEnd));

        res.vPos = vPos;
        res.st = stEnd;
        res.vNormal = vNorm;
        // All distances are horizontal; fCarry + fRun can exceed fDistance when the path bends.
        res.fCarry = planeDistance(vStart, vLand);
        res.fRun = planeDistance(vLand, vPos);
        res.fDistance = planeDistance(vStart, vPos);
        res.fHeight = fMaxY - vStart.y;
        res.fTime = fTime;
        res.data = playData.ToArray();
        res.num = res.data.Length;
        debug_fYMax = res.fHeight;
        debug_fCarry = res.fCarry;
        debug_fRun = res.fRun;
        debug_fCarryRun = res.fDistance;
        return res;
    }

    private static float planeDistance(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x;
        float dz = b.z - a.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// Lies that end a shot the moment the ball touches them: water and every OB lie.
    /// </summary>
    private static bool isEndStat(STAT st)
    {
        // Depends on STAT's order: the six OB members from OBRH to OBRK sit together.
        return st == STAT.WH || (st >= STAT.OBRH && st <= STAT.OBRK);
    }

    /// <summary>
    /// The ball drops in when it is over the cup and slower than fSTAT_BOUND[CP] [m/s] scaled by
    /// how much of the cup lies ahead of it.
    /// </summary>
    private bool dropInCup(PlayCourse crs, Vector3 vPos, Vector3 vVel)
    {
        if(crs == null || crs.fCupR <= 0f)
            return false;
        float fD = planeDistance(vPos, crs.vPin);
        // The ball must be inside the rim and no higher than one cup radius above the pin's base.
        if(fD >= crs.fCupR || vPos.y > crs.vPin.y + crs.fCupR)
            return false;
        float fV = new Vector3(vVel.x, 0f, vVel.z).magnitude;
        float fR = fD / crs.fCupR;
        // The allowed speed shrinks toward the rim: at fD = 0.6 × fCupR it is 0.8 of
        // fSTAT_BOUND[CP], and 0 at the rim.
        return fV < fSTAT_BOUND[(int)STAT.CP] * Mathf.Sqrt(1f - fR * fR);
    }

    /// <summary>
    /// The pin, fPINR thick and fPINLENGTH tall in the cup, throws the ball back from its side.
    /// </summary>
    private bool hitPin(PlayCourse crs, ref Vector3 vPos, ref Vector3 vVel, float fBallR)
    {
        if(crs == null)
            return false;
        Vector3 vD = new Vector3(vPos.x - crs.vPin.x, 0f, vPos.z - crs.vPin.z);
        float fD = vD.magnitude;
        float fMin = fPINR + fBallR;
        // Contact when the centres are closer than fPINR plus the ball radius (about 0.031 m) and
        // the ball lies within the pin's height.
        if(fD >= fMin || vPos.y > crs.vPin.y + fPINLENGTH || vPos.y + fBallR * 2f < crs.vPin.y)
            return false;
        // Normal from the pin axis to the ball; a ball exactly on the axis is pushed back against
        // its horizontal motion.
        Vector3 vN = fD > 1e-5f ? vD / fD : new Vector3(-vVel.x, 0f, -vVel.z).normalized;
        float fVn = Vector3.Dot(vVel, vN);
        // A ball already moving away is left alone, so one contact is not reflected twice.
        if(fVn >= 0f)
            return false;
        float fE = fVREFL[(int)STAT.PN] * fSTAT_BOUND[(int)STAT.PN];
        // Reflects the normal part with restitution fE: with fE 0.5, -4 m/s becomes +2 m/s.
        vVel -= vN * (fVn * (1f + fE));
        // Places the ball on the contact circle so the next step does not start inside the pin.
        vPos = new Vector3(crs.vPin.x, vPos.y, crs.vPin.z) + vN * fMin;
        return true;
    }

    /// <summary>
    /// Trees: a TRUNK throws the ball back (returns 1); a crown slows the ball but lets it fall
    /// (returns -1).
    /// </summary>
    private int hitTree(PlayCourse crs, ref Vector3 vPos, ref Vector3 vVel, float fBallR)
    {
        if(crs == null || crs.tree == null)
            return 0;
        int nHit = 0;
        // Tests from the ball's centre, one radius above vPos; every tree is checked, in array
        // order, and all contacts apply.
        Vector3 vC = vPos + Vector3.up * fBallR;
        for(int i = 0; i < crs.tree.Length; i++) {
            TreeParam t = crs.tree[i];
            Vector3 vD = new Vector3(vC.x - t.vPos.x, 0f, vC.z - t.vPos.z);
            float fD = vD.magnitude;
            float fH = vC.y - t.vPos.y;
            bool bIn;
            switch(t.kind) {
            case TREE.TRUNK:
                // A trunk is a vertical cylinder from vPos up to fHeight, widened by the ball
                // radius.
                if(fD >= t.fRadius + fBallR || fH < 0f || fH > t.fHeight)
                    continue;
                Vector3 vN = fD > 1e-5f ? vD / fD : new Vector3(-vVel.x, 0f, -vVel.z).normalized;
                float fVn = Vector3.Dot(vVel, vN);
                if(fVn < 0f) {
                    float fE = fVREFL[(int)STAT.TK] * fSTAT_BOUND[(int)STAT.TK];
                    vVel -= vN * (fVn * (1f + fE));
                }
                // The ball is always pushed out to the trunk's surface but reflected only when
                // moving toward it; nHit 1 outranks any crown.
                vPos = new Vector3(t.vPos.x, vPos.y, t.vPos.z) + vN * (t.fRadius + fBallR);
                nHit = 1;
                continue;
            case TREE.CONE:
                // The cone's radius shrinks linearly with height: at half height it is half of
                // fRadius.
                bIn = fH >= 0f && fH <= t.fHeight && t.fHeight > 0f && fD < t.fRadius * (1f - fH / t.fHeight);
                break;
            case TREE.CYLINDER:
                bIn = fH >= 0f && fH <= t.fHeight && fD < t.fRadius;
                break;
            default:
                // SPHERE, and any other kind, is a ball of fRadius around vPos.
                bIn = (vC - t.vPos).sqrMagnitude < t.fRadius * t.fRadius;
                break;
            }
            if(!bIn)
                continue;
            // Branches take speed from the ball but do not hold up its fall.
            float fKeep = Mathf.Max(0f, 1f - fFRIC[(int)STAT.TR] * fT / fDEFAULTT);
            vVel.x *= fKeep;
            vVel.z *= fKeep;
            // A falling ball keeps its vertical speed, so crowns do not hold it up.
            if(vVel.y > 0f)
                vVel.y *= fKeep;
            // A crown gives -1 only when no trunk has been hit yet.
            if(nHit == 0)
                nHit = -1;
        }
        return nHit;
    }
}
