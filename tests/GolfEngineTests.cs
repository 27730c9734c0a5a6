/*
 * Builds course binaries in memory, loads them into a GEngine component and checks its course
 * queries, shot results from a background calculation, test shots per club, refused inputs and
 * special lies. Course writes the binary layout, and Fairway wraps it as a flat 400 by 600 m grid.
 * Make adds the component, steps one frame and then loads a course. Shoot calls setData, then
 * shot, then Wait. Wait polls getResult for up to 20 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using G = GolfEngine;

// Course data, the shot, the test shot, and what a player sees of the golf engine.
public class GolfEngineTests
{
	/// <summary>
	/// Yards per metre: the engine's distances are in metres.
	/// </summary>
	const float YD = 1.0936133f;

	public GolfEngineTests() { Engine.Reset(); }

	// A course in the documented format: grid origin (ox, oz), cell size, heights and STATs by
	// point/cell, trees as {kind, x, y, z, radius, height}.
	static byte[] Course(int nx, int nz, float cell, float ox, float oz, Func<int, int, float> h,
		Func<int, int, G.STAT> st, Vector3 pin, params float[][] trees)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		w.Write(Encoding.ASCII.GetBytes("\r\n<HSMGOLF SIMDATA>\r\n"));
		// Par 4, cup radius 0.054 and the pin position follow the header.
		w.Write(4); w.Write(0.054f); w.Write(pin.x); w.Write(pin.y); w.Write(pin.z);
		// Two tees of position, direction and distance. For i = 0 these are (0, 0, 0), 0 and 300;
		// for i = 1 they are (0, 0, -10), 5 and 320. CourseData reads the second with false and
		// the first distance with true.
		for (int i = 0; i < 2; i++) { w.Write(0f); w.Write(0f); w.Write(-10f * i); w.Write(5f * i); w.Write(300f + 20 * i); }
		w.Write(ox); w.Write(oz); w.Write(cell); w.Write(nx); w.Write(nz);
		// Heights are one per grid point, row by row in z: nx x nz values.
		for (int z = 0; z < nz; z++) for (int x = 0; x < nx; x++) w.Write(h(x, z));
		// Statuses are one byte per cell, (nx - 1) x (nz - 1) of them.
		for (int z = 0; z < nz - 1; z++) for (int x = 0; x < nx - 1; x++) w.Write((byte)st(x, z));
		w.Write(trees.Length);
		// Each tree is a kind byte followed by x, y, z, radius and height.
		foreach (var t in trees) { w.Write((byte)t[0]); for (int i = 1; i < 6; i++) w.Write(t[i]); }
		w.Write(Encoding.ASCII.GetBytes("\r\n</HSMGOLF SIMDATA>\r\n"));
		return ms.ToArray();
	}

	// A flat fairway from x -200 to 200, z -20 to 580; cells can be changed by position.
	static byte[] Fairway(Func<float, float, G.STAT> st = null, params float[][] trees)
	{
		// 41 x 61 points at 10 m from (-200, -20) reach x 200 and z 580. The callback gets each
		// cell's lower corner in world metres, x * 10 - 200.
		return Course(41, 61, 10, -200, -20, (x, z) => 0, (x, z) => st == null ? G.STAT.FW : st(x * 10 - 200, z * 10 - 20),
			new Vector3(0, 0, 500), trees);
	}

	static GEngine Make(byte[] course)
	{
		var ge = new GameObject("GEngine").AddComponent<GEngine>();
		// One frame runs before the course is loaded.
		Engine.Frame();
		if (course != null) ge.setColision(course);
		return ge;
	}

	static G.PlayInfo Info(int gear, float power, int lvl = 0)
	{
		var inf = new G.PlayInfo();
		inf.sinfo.nGear = gear; inf.sinfo.nGearLvl = lvl;
		inf.fPower = power;
		return inf;
	}

	static G.PlayResult Wait(GEngine ge)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		G.PlayResult r;
		while ((r = ge.getResult()) == null && sw.ElapsedMilliseconds < 20000) Thread.Sleep(2);
		Assert.NotNull(r);
		return r;
	}

	static G.PlayResult Shoot(GEngine ge, G.PlayInfo inf)
	{
		Assert.True(ge.setData(inf));
		ge.shot();
		return Wait(ge);
	}

	[Fact]
	public void CourseData()
	{
		var ge = Make(null);
		Assert.False(ge.isReady());
		// Heights are x + 2z per point. The one tree is kind 1 at (5, 0, 15), with radius 2 and
		// height 6.
		byte[] data = Course(3, 3, 10, -10, 0, (x, z) => x * 1f + z * 2f, (x, z) => x == 0 ? G.STAT.GR : G.STAT.RH,
			new Vector3(1, 2, 3), new float[] { 1, 5, 0, 15, 2, 6 });
		ge.setColision(data);
		Assert.True(ge.isReady());
		Assert.Equal(4, ge.getPar());
		Assert.Equal(0.054f, ge.getCupRadius());
		Vector3 pin = Vector3.zero;
		ge.getPinpos(ref pin);
		Assert.Equal(new Vector3(1, 2, 3), pin);
		Assert.Equal(new Vector3(0, 0, -10), ge.getTee(false));
		Assert.Equal(5f, ge.getShotDir(false));
		Assert.Equal(300f, ge.getDistance(true));
		Assert.Equal(G.TREE.CONE, ge.getTree()[0].kind);
		Assert.Equal(3, ge.getCourseData().nGridX);
		Vector3 pos = new Vector3(-5, 99, 5), n = Vector3.zero;
		Assert.Equal(G.STAT.GR, ge.getHeight(ref pos, ref n));
		// (-5, 5) is the centre of the first cell, whose corners have heights 0, 1, 2 and 3.
		Assert.Equal(1.5f, pos.y, 3);                           // half way between 0, 1, 2 and 3
		// The slope is 1 m per 10 m in x and 2 m per 10 m in z, hence the normal (-0.1, 1, -0.2)
		// normalized.
		Assert.Equal(new Vector3(-0.1f, 1, -0.2f).normalized, n);
		pos = new Vector3(5, 0, 5);
		Assert.Equal(G.STAT.RH, ge.getHeight(ref pos, ref n));
		pos = new Vector3(50, 7, 5);
		// Outside the grid the status is OVXZ and the given height is left as it was.
		Assert.Equal(G.STAT.OVXZ, ge.getHeight(ref pos, ref n));
		Assert.Equal(7f, pos.y);
	}

	[Fact]
	public void ShotOnPoolThread()
	{
		var ge = Make(Fairway());
		Assert.Null(ge.getResult());
		var inf = Info(0, 100);
		inf.vBallPos = new Vector3(1, 0, 2);
		inf.fAlphaRngStt = -3; inf.fAlphaRngEnd = 3; inf.nSeed = 7;     // scattered, but repeatable
		Assert.True(ge.setData(inf));
		ge.shot();
		Assert.Null(ge.getResult());                            // still calculating
		var r = Wait(ge);
		var full = ge.getResultFull();
		// The full result holds every step, more than 20 times the frames of the reduced one.
		Assert.True(full.num > r.num * 20);                     // every step vs 30 a second
		Assert.Equal(r.num, r.data.Length);
		var first = r.data[0];
		var last = r.data[r.num - 1];
		Assert.Equal(new Vector3(1, 0, 2), new Vector3(first.x, first.y, first.z));
		Assert.Equal(r.vPos, new Vector3(last.x, last.y, last.z));
		Assert.Equal((int)r.st, last.st);
		Assert.Equal(G.STAT.FW, r.st);
		Assert.True(r.fCarry > 150 && r.fRun > 0 && r.fHeight > 10 && r.fTime > 3);
		Assert.Equal(r.fDistance, Vector3.Distance(r.vPos, inf.vBallPos), 1);

		// The same seed repeats the same scatter, so the landing point matches.
		Assert.Equal(r.vPos, Shoot(ge, inf).vPos);
		Assert.True(ge.setData(inf));                           // abort: stops, and says so
		ge.shot();
		// An abort right after shot still produces a result, marked bAbort and shorter than the
		// full shot.
		ge.shot_abort();
		var a = Wait(ge);
		Assert.True(a.bAbort);
		Assert.True(a.fDistance < r.fDistance);
	}

	[Fact]
	public void TestShotDistances()
	{
		var ge = Make(null);
		float[] yd = new float[19];
		for (int g = 0; g < 19; g++)
		{
			var r = ge.shot_test(0, g, 0, 0, 0, 0, 0, 0);
			Assert.Equal(G.STAT.FW, r.st);
			Assert.Equal(0f, r.vPos.x, 1);                      // straight
			yd[g] = r.fDistance * YD;
		}
		Assert.InRange(yd[0], 200, 280);                        // W1
		Assert.InRange(yd[18], 60, 120);                        // SW
		for (int g = 1; g < 18; g++) Assert.InRange(yd[g], yd[18], yd[0]);
		// Each gear carries farther than the gear four places after it.
		for (int g = 0; g + 4 < 19; g++) Assert.True(yd[g] > yd[g + 4]);
		Assert.InRange(ge.shot_test(0, 24, 0, 0, 0, 0, 0, 0).fDistance, 5, 40);     // a putt rolls
		Assert.True(ge.shot_test(3, 19, 0, 0, 0, 0, 0, 0).fDistance * YD > ge.shot_test(3, 23, 0, 0, 0, 0, 0, 0).fDistance * YD);
		// The test shot with 7 as the first argument returns no result.
		Assert.Null(ge.shot_test(7, 1, 0, 0, 0, 0, 0, 0));
	}

	/// <summary>
	/// Gear must be in 0 to 24 and ball level at most 36. The top gear level allowed depends on the
	/// gear.
	/// </summary>
	[Theory]
	[InlineData(25, 0, 0, false)]
	[InlineData(-1, 0, 0, false)]
	[InlineData(1, 7, 0, false)]                                // level 7 holds W1 alone
	[InlineData(0, 7, 0, true)]
	[InlineData(0, 10, 0, false)]
	[InlineData(19, 4, 0, false)]                               // wedges have four levels
	[InlineData(23, 3, 0, true)]
	[InlineData(24, 8, 0, false)]
	[InlineData(0, 0, 37, false)]
	[InlineData(0, 0, 36, true)]
	public void SetDataRefusals(int gear, int lvl, int ball, bool ok)
	{
		var ge = Make(null);
		var inf = Info(gear, 100, lvl);
		inf.sinfo.nBallLvl = ball;
		Assert.Equal(ok, ge.setData(inf));
	}

	[Fact]
	public void DataRefusals()
	{
		byte[] good = Fairway();
		var bad = new System.Collections.Generic.List<byte[]>();
		bad.Add((byte[])good.Clone()); bad[0][5] = (byte)'X';                  // wrong header
		bad.Add((byte[])good.Clone()); bad[1][good.Length - 3] = (byte)'X';    // wrong footer
		bad.Add(good.Take(good.Length - 1).ToArray());                          // cut short
		bad.Add(good.Concat(new byte[] { 0 }).ToArray());                       // sizes don't add up
		// A grid one point wide has no cells and is refused.
		bad.Add(Course(1, 3, 10, 0, 0, (x, z) => 0, (x, z) => G.STAT.FW, Vector3.zero));
		// 27 is not a valid status value, so this course is refused.
		bad.Add(Course(3, 3, 10, 0, 0, (x, z) => 0, (x, z) => (G.STAT)27, Vector3.zero));
		bad.Add(new byte[0]);
		var ge = Make(null);
		foreach (var b in bad)
		{
			ge.setColision(b);
			Assert.False(ge.isReady());
			// A refused load also leaves no course data, even after earlier loads.
			Assert.Null(ge.getCourseData());
		}
		ge.setColision(good);
		Assert.True(ge.isReady());
	}

	[Fact]
	public void CupInVsMiss()
	{
		// A 20 by 20 m green in 1 m cells with the pin 3 m ahead of the ball.
		var ge = Make(Course(21, 21, 1, -10, -10, (x, z) => 0, (x, z) => G.STAT.GR, new Vector3(0, 0, 3)));
		// Putts at powers 10 to 69; only a band of them may drop.
		var ins = Enumerable.Range(10, 60).Where(p => Shoot(ge, Info(24, p)).bCupIn).ToList();
		Assert.NotEmpty(ins);
		Assert.True(ins.Count < 40);
		// The middle of the holing band is used, away from its edges.
		var inf = Info(24, ins[ins.Count / 2]);
		var r = Shoot(ge, inf);
		Assert.Equal(G.STAT.CP, r.st);
		Assert.Equal(new Vector3(0, 0, 3), r.vPos);
		inf.fShotDir = 5;                                       // pulled: passes by the cup
		Assert.Equal(G.STAT.GR, Shoot(ge, inf).st);
		Assert.False(Shoot(ge, Info(24, ins[0] - 5)).bCupIn);   // short
		// At full power the putt reaches the cup but does not stay in.
		Assert.False(Shoot(ge, Info(24, 100)).bCupIn);          // rattles off the pin
	}

	[Fact]
	public void PowerDrinkBallWind()
	{
		var ge = Make(Fairway());
		Func<G.PlayInfo, G.PlayResult> run = inf => Shoot(ge, inf);
		float d100 = run(Info(12, 100)).fDistance;
		Assert.True(run(Info(12, 80)).fDistance < d100);
		var drink = Info(12, 100); drink.sinfo.nSPCL_PWER = 1;
		Assert.True(run(drink).fDistance > d100);
		var ball = Info(12, 100); ball.sinfo.nBallLvl = 7;
		Assert.True(run(ball).fDistance > d100);
		var lob = Info(12, 100); lob.sinfo.nSPCL_HIGH = 1;
		Assert.True(run(lob).fHeight > run(Info(12, 100)).fHeight);
		var tail = Info(12, 100); tail.wind.fDir = 0; tail.wind.fSpeed = 8;
		// Wind direction 0 blows along the shot and must add more than 5 m of carry.
		Assert.True(run(tail).fCarry > run(Info(12, 100)).fCarry + 5);
		var cross = Info(12, 100); cross.wind.fDir = 90; cross.wind.fSpeed = 8;
		// Wind from 90 degrees pushes the ball toward +x.
		Assert.True(run(cross).vPos.x > 5);
	}

	[Fact]
	public void TrunkPondObEdge()
	{
		// One kind-0 tree at (0, 0, 20), radius 0.5 and 30 m tall, stands in the line of the shot.
		var ge = Make(Fairway(null, new float[] { 0, 0, 0, 20, 0.5f, 30 }));
		var r = Shoot(ge, Info(12, 100));
		Assert.True(r.bTreeHit);
		Assert.True(r.vPos.z < 20);                             // back from the trunk
		Assert.Contains(ge.getResultFull().data, p => p.st == (int)G.STAT.TK);

		// Water fills the band z 100 to 180, and the ball must stop in it.
		ge = Make(Fairway((x, z) => z >= 100 && z < 180 ? G.STAT.WH : G.STAT.FW));
		r = Shoot(ge, Info(12, 100));
		Assert.Equal(G.STAT.WH, r.st);
		Assert.InRange(r.vPos.z, 100, 180);

		// Cells from x 30 onward are out of bounds; a shot 30 degrees off line ends there.
		ge = Make(Fairway((x, z) => x >= 30 ? G.STAT.OBRH : G.STAT.FW));
		var inf = Info(12, 100); inf.fShotDir = 30;
		Assert.Equal(G.STAT.OBRH, Shoot(ge, inf).st);

		ge = Make(Course(11, 11, 10, -50, -20, (x, z) => 0, (x, z) => G.STAT.FW, new Vector3(0, 0, 50)));
		// The course ends 80 m past the tee, so the driver at full power leaves the grid.
		Assert.Equal(G.STAT.OVXZ, Shoot(ge, Info(0, 100)).st);
	}
}
