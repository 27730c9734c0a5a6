/*
 * Wraps one GolfEngine in a Unity component and forwards course queries to it. Awake creates the
 * engine and Start builds the pool callback. setColision must succeed once before isReady reports
 * true. shot runs the engine's shot on a ThreadPool thread and returns at once, while shot_test
 * runs a test shot on the caller's thread and returns its result.
 */
using UnityEngine;
using System.Threading;

public class GEngine : MonoBehaviour {

	/// <summary>
	/// Set only after setCollision returns true; later setColision calls are then ignored.
	/// </summary>
	private bool		bReady = false;
	private GolfEngine	Engine;
	private WaitCallback	waitCallback;


	void Awake() {
		Engine = new GolfEngine();
	}

	void Start () {
		waitCallback = new WaitCallback(Shot);
	}

	public void setColision(byte[] data) {
		if(bReady == false) {
			if(Engine.setCollision(data))
				bReady = true;
		}
	}

	/// <summary>
	/// Static pool callback; shot passes the GEngine instance in as its state object.
	/// </summary>
	static private void Shot(object o) {
		GEngine	engine = (GEngine)o;
		engine.Engine.shot();
	}

	public void shot_abort() {
		Engine.setShotAbort();
	}

	private void calc() {
		Engine.shot();
	}

	public bool setData(GolfEngine.PlayInfo inf) {
		return Engine.setData(inf);
	}

	public void shot() {
		// Returns without waiting, and this call gives no sign of when the shot finishes.
		ThreadPool.QueueUserWorkItem(waitCallback, this); 
	}

	public GolfEngine.PlayResult
	shot_test(int nGearLv, int nNo, int nPow, int nLob, int nPunch, int nSPow, int nSLob, int nBallLv)  {
		GolfEngine.PlayInfo	inf = new GolfEngine.PlayInfo();

		inf.sinfo.nGearLvl		= nGearLv;
		inf.sinfo.nGear			= nNo;
		inf.sinfo.nSPCL_PWER		= nPow;
		inf.sinfo.nSPCL_HIGH		= nLob;
		inf.sinfo.nSPCL_WIND		= nPunch;
		inf.sinfo.nSPCL_PWER_PLUS	= nSPow;
		inf.sinfo.nSPCL_HIGH_PLUS	= nSLob;
		inf.sinfo.nBallLvl		= nBallLv;

		// Returns null when setData rejects the input.
		if(Engine.setData(inf)) {
			Engine.setShotTest();
			Engine.shot();
			return Engine.getResult();
		}

		return null;
	}

	public GolfEngine.PlayResult getResult() {
		return Engine.getResult();
	}

	public GolfEngine.PlayResult getResultFull() {
		return Engine.getResultFull();
	}

	public bool isReady() {
		return bReady;
	}

	public void getPinpos(ref Vector3 pos) {
		Engine.getPinpos(ref pos);
	}

	public float getCupRadius() {
		return Engine.getCupRadius();
	}

	public Vector3 getTee(bool front) {
		return Engine.getTee(front);
	}

	public int getPar() {
		return Engine.getPar();
	}

	public float getShotDir(bool front) {
		return Engine.getShotDir(front);
	}

	public GolfEngine.TreeParam[] getTree() {
		return Engine.getTree();
	}

	public float getDistance(bool front) {
		return Engine.getDistance(front);
	}
	
	public GolfEngine.PlayCourse getCourseData() {
		return Engine.getCourseData();
	}

	public GolfEngine.STAT getHeight(ref Vector3 pos, ref Vector3 normal) {
		return Engine.getHeight(ref pos, ref normal);
	}
}
