/*
 * A Unity component whose Start does nothing and which declares four private nested classes
 * holding only fields, for member lists, scores, a course map and gear sets.
 */
using UnityEngine;

public class DebugAndTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

	private class MEMBER_INFO {
		public int	cnt;
		public int	myid;
		public int[]	member;
		public string[]	names;
		public string[]	session_id;
	}

	private class SCORES {
		public string	scores;
	}

	private class COURSE_MAP {
		private string	map;
		private float[]	sun;
	} 

	private class GEAR_SET {
		private int	num;
		private int[]	length;
		private string[]	name;
		private string[]	vector;
		private string[]	picture;
	}
}
