using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WayPointNodeData {
	/// <summary>
	/// CopyFrom below copies every field of this class one by one, so any new field must be added
	/// there too.
	/// </summary>
	public WayPointType type;
	public int index;
	public float speedMultiplier = 1.0f;
	public float stepsInterval = -1.0f;
	public bool stealthMode = false;
	public float stealthGainRatio = 0.2f;
	public bool waitForBlake = true;
	public bool canCallLouise = true;
	public Louise.FollowInstructions followInstructions;
	public Louise.States louiseState;
	public bool triggerSound;
	public string triggerSoundName;
	public CheckPoint checkpoint;


	public void CopyFrom(WayPointNodeData wpnd) {
		type = wpnd.type;
		index = wpnd.index;
		speedMultiplier = wpnd.speedMultiplier;
		stepsInterval = wpnd.stepsInterval;
		stealthMode = wpnd.stealthMode;
		stealthGainRatio = wpnd.stealthGainRatio;
		waitForBlake = wpnd.waitForBlake;
		canCallLouise = wpnd.canCallLouise;
		followInstructions = wpnd.followInstructions;
		louiseState = wpnd.louiseState;
		triggerSound = wpnd.triggerSound;
		triggerSoundName = wpnd.triggerSoundName;
		checkpoint = wpnd.checkpoint;
	}
}

public class Waypoints : MonoBehaviour {

    /// <summary>
    /// from is the probe or start position and to is the resolved point on the path. lineTime is
    /// the fraction along line and totalTime the fraction along the whole path.
    /// </summary>
    public class WPData {
        public Vector3 from;
        public Vector3 to;
        public float lineTime;
        public float totalTime;
        public WayPointLine line;

		/// <summary>
		/// Shared instance returned by the lookups when nothing matches; callers compare against it
		/// rather than null.
		/// </summary>
		public static WPData NULL = new WPData();
		public override string ToString ()
		{
			return from + " " + to + " " + lineTime + " " + line;
		}
		
    }
		
	public bool isLouiseWaypoints;
	public static Waypoints currentLouiseWaypoint;
	public List<WayPointItem> waypoints =  new List<WayPointItem>() ;
	[HideInInspector]
	public List<WayPointLine> waypointLines = new List<WayPointLine>();
	protected float _waypointsDistance;
	[HideInInspector]
	public float invWaypointsDistance;
	[HideInInspector]
	public float sqrwaypointsDistance;
	[HideInInspector]
	public WayPointLine currentWaypointLine;
	[HideInInspector]
	public Vector3 startPos;

	[HideInInspector]
	public bool[] wpCheckedByHero;
	private int lastHeroWpIndex;
	[HideInInspector]
	public bool trackHero;
	/// <summary>
	/// A single instance reused every frame by Update and exposed through herowp, so readers see
	/// the latest projection.
	/// </summary>
	protected WPData heroTrack = new WPData();

	[HideInInspector]
	public float waypointsDistance {
		get {
			return _waypointsDistance;
		}
		set {
			_waypointsDistance = value;
			// Each assignment recomputes the reciprocal, so accumulating with += keeps
			// invWaypointsDistance current. Setting it to 0 makes the reciprocal infinite until a
			// length is added.
			invWaypointsDistance = 1.0f / _waypointsDistance;
		}
	}
	
	void Awake() {
		// Awake records startPos so Init can put the object back there after it is detached from
		// its parent.
		name = "Waypoints";
		
		startPos = transform.position;
	}
	
	void Start() {
		foreach( WayPointItem wpi in waypoints ) {
			if( wpi.data.checkpoint != null ) {
				wpi.data.checkpoint.RegisterGameObject( gameObject );
			}
		}
		// On enregistre les waypoints de louise pour pouvoir les appeler en temps voulu
		if( isLouiseWaypoints ) {
			currentLouiseWaypoint = this;
			
			int wpCount = waypoints.Count;
			// Only Louise waypoint sets allocate this array, and Update and HeroWalkedThere index
			// it. Index 0 starts as reached.
			wpCheckedByHero = new bool[wpCount];
			wpCheckedByHero[0] = true;
		}
	}

	void OnCheckPointValidation( CheckPoint chk ) {
		foreach( WayPointItem wpi in waypoints ) {
			if( wpi.data.checkpoint != null && wpi.data.checkpoint == chk ) {
				// Every waypoint tied to the validated checkpoint becomes PASS, so
				// GetPositionAtTime no longer stops there as an OBSTACLE.
				wpi.data.type = WayPointType.PASS;
			}
		}
	}

	public void Init() {
		transform.parent = null;
		transform.position = startPos;
		MakeLines();
	}

	public WPData herowp {
		get {
			return heroTrack;
		}
	}

	void Update() {
		// Flag waypoints passed by Hero
		if (Hero.current != null && trackHero == true) {

			heroTrack.from = Hero.current.transform.position;
			// Forward of 4 is in world units: GetWPDataAtPosition scales it by
			// invWaypointsDistance, so heroTrack.to lies 4 units ahead of the hero's projection
			// along the path.
			GetWPDataAtPosition( heroTrack, 4 );

			Debug.DrawLine( heroTrack.to, heroTrack.to + Vector3.up, Color.green );
			WPData prevWPData = GetPreviousLine( heroTrack );
			WPData nextWPData = GetNextLine( heroTrack );

			Debug.DrawLine( prevWPData.from, prevWPData.from + Vector3.up, Color.blue );
			Debug.DrawLine( nextWPData.from, nextWPData.from + Vector3.up, Color.blue );


			// The hero's segment is identified by the index of its start waypoint, as set by
			// MakeLines through wpi.
			int heroWpIndex = heroTrack.line.w0.wpi.data.index;
			if( heroWpIndex != lastHeroWpIndex ) {
				// A new index is flagged only if every earlier index is already flagged, so
				// skipping ahead past unreached waypoints flags nothing.
				if( HeroWalkedThere( heroWpIndex ) == true ) {
					wpCheckedByHero[heroWpIndex] = true;
					bool foundValidEquivalentNodes = false;
					// Later lines ending at the same spot as the hero's line get their start index
					// flagged too. The scan stops at the first non-matching line after a run of
					// matches.
					foreach (WayPointLine wpl in waypointLines ) {
						if( wpl.w1.wpi.data.index <= heroWpIndex )
							continue;
						if( wpl.w1.transform.position == heroTrack.line.w1.transform.position && wpl != heroTrack.line ) {
							wpCheckedByHero[wpl.w0.wpi.data.index] = true;
							foundValidEquivalentNodes = true;
							continue;
						}
						if( foundValidEquivalentNodes == true ) {
							break;
						}
					}
				}
				lastHeroWpIndex = heroWpIndex;
			}
		}
	}

	/// <summary>
	/// Returns true only when tracking is on, a line has been resolved and the hero's current start
	/// index is flagged. In that case wp counts as passed if its index is at or below the hero's.
	/// </summary>
	public bool HeroIsFurtherThan( WayPoint wp ) {
		if( trackHero == false || heroTrack.line == null )
			return false;
		WayPointLine wpl = heroTrack.line;
		if( wpl != null && wpCheckedByHero != null ) {
			int heroWpIndex = heroTrack.line.w0.wpi.data.index;
			if( wpCheckedByHero[heroWpIndex] == true )
				return wp.wpi.data.index <= heroWpIndex;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when all indices below heroWpIndex are flagged, and true at once for 0. For
	/// example, with heroWpIndex 3 it checks entries 0, 1 and 2 and returns true at index 2. An
	/// empty array returns false.
	/// </summary>
	public bool HeroWalkedThere( int heroWpIndex ) {
		int index = 0;
		foreach (bool checked_ in wpCheckedByHero) {
			if( heroWpIndex < 1) {
				return true;
			}
			if( checked_ == false ) {
				return false;
			}
			if( heroWpIndex - 1 == index ) {
				return true;
			}
			++index;
		}
		return false;
	}

	public WPData getWPDataByLineOrder( int order ) {
		foreach( WayPointLine line in waypointLines ) {
			if ( line.order == order ) {
				// lineTime 1 places the result at the line's end; totalTime is left at 0.
				return new WPData() { from = line.p0, to = line.p1, lineTime = 1, line = line };
				
			}
		}
		return WPData.NULL;
	}

	/// <summary>
	/// Finds the line whose order is one less than wpdata's, and falls back to the last line; with
	/// no lines it throws.
	/// </summary>
	public WPData GetPreviousLine (WPData wpdata) {
		int i = 0;
		int count = waypointLines.Count;
		WPData result = WPData.NULL;
		WayPointLine line = waypointLines[count - 1];
		for (i = 0; i < count; ++i ) {
			line = waypointLines[i];
			if ( line.order + 1 == wpdata.line.order )
				break;
		}
		result = new WPData();
		result.from = line.p0;
		result.to = line.p1;
		result.lineTime = 0;
		result.line = line;
		return result;
	}

	/// <summary>
	/// Picks the line whose order is one more than wpdata's. If none matches, the loop ends on the
	/// last line, and an empty list throws at the first index.
	/// </summary>
	public WPData GetNextLine( WPData wpdata) {
		int i = 0;
		int count = waypointLines.Count;
		WPData result = WPData.NULL;
		WayPointLine line = waypointLines[0];
		for (i = 0; i < count; ++i ) {
			line = waypointLines[i];
			if ( line.order - 1 == wpdata.line.order )
				break;
		}
		result = new WPData();
		result.from = line.p0;
		result.to = line.p1;
		result.lineTime = 0;
		result.line = line;
		return result;
	}

	/// <summary>
	/// Returns the waypoint after wp. If wp is last or absent, the loop runs to the end and the
	/// last waypoint is returned.
	/// </summary>
	public WayPoint GetNextWaypoint (WayPoint wp)
	{
		WayPointItem toReturn = null;
		bool returnNext = false;
		foreach (WayPointItem it in waypoints) {
			toReturn = it;
			if (returnNext)
				break;
			if (it.wp == wp)
			{
				returnNext = true;
			}
		}
		
		return toReturn.wp;
	}

	public bool IsLastWaypoint (WayPoint wp)
	{
		WayPointItem toReturn = null;
		foreach (WayPointItem it in waypoints) {
			toReturn = it;
		}
		return toReturn.wp == wp;
	}

	/// <summary>
	/// Snaps to an end of the path when that endpoint is closer than the best projection. lineTime
	/// is then the given 0 or 1, which covers probes beyond either end.
	/// </summary>
	bool checkpoint( Vector3 p, WayPointLine wl, WPData wpd, ref float closestLineDistance, float time ) {
		wpd.from.y = wl.p0.y;
		
		float d = (p-wpd.from).magnitude;
		if( d < closestLineDistance ) {
			closestLineDistance = d;
			wpd.line = wl;
			wpd.lineTime = time;
			wpd.to = p;
			return true;
		}
		return false;
	}

	public WPData GetWPDataAtPosition(WPData wpd = null, float forward = 0) {
		if( wpd == null ) {
			wpd = new WPData();
		}

		// wpd.from is the input position; to, line and lineTime are overwritten with the best
		// match found.
		wpd.to = Vector3.zero;
		
		float closestLineDistance = float.MaxValue;
		foreach( WayPointLine wl in waypointLines ) {

			// The probe is flattened to each line's start height, so the match ignores vertical
			// offset at that point.
			wpd.from.y = wl.p0.y;
						
			// The projection is done my the dot product
			Vector3 probeToStart = wl.p0 - wpd.from;
			// probeToLine is the perpendicular from the probe to the infinite line. For a line
			// (0,0,0) to (10,0,0) and a probe at (4,0,3), it is (0,0,-3).
			Vector3 probeToLine = probeToStart - Vector3.Dot( probeToStart, wl.direction ) * wl.direction;
			
			Vector3 startToFoot = probeToLine + wpd.from - wl.p0;
			// Projection length in world units from p0 to the foot; in the example above it is
			// 40/10 = 4.
			float alongLine = Vector3.Dot (startToFoot, wl.p0p1) / wl.distance;

			// Feet up to 0.1 units beyond either end still count, so a probe just past a joint
			// still matches a line.
			if (alongLine >= -0.1f && alongLine <= wl.distance + 0.1f) {
				//at this point we found our new plane
			} else {
				//this is not the plane we are looking for
				continue;
			}

			float distance = probeToLine.magnitude;
			if( distance < closestLineDistance ) {
				closestLineDistance = distance;
				wpd.line = wl;
				// Converts to a fraction of the line: 4 * (1/10) = 0.4 in the example, with a
				// perpendicular distance of 3.
				wpd.lineTime = alongLine * wpd.line.invDistance;
				wpd.to = probeToLine + wpd.from;
			}
		}
		
		// Extreme cases
		// Must be first
		checkpoint(waypointLines[0].p0,		waypointLines[0], wpd, ref closestLineDistance, 0 );
		checkpoint( waypointLines[waypointLines.Count-1].p1	, waypointLines[waypointLines.Count-1], wpd, ref closestLineDistance, 1 );

		// in any case, Both wpd.to and wpd.line are not null and contains relevant data for the hero to move
		wpd.totalTime = ( wpd.line.accDistance + (wpd.to - wpd.line.p0).magnitude ) * invWaypointsDistance;

		if( forward != 0 ) {
			forward *= invWaypointsDistance;
			forward += wpd.totalTime;
			
			// The target time is clamped to [0,1] so the look-ahead stays on the path. It is
			// resolved with obstacles ignored, and wpd.from is kept.
			if( forward >= 1 ) forward = 1;
			if ( forward <= 0 ) forward = 0;

			wpd =  GetPositionAtTime( forward, wpd, false );
		}
		return wpd;
	}

	public WPData GetPositionAtTime( float time = 0, WPData wpd = null, bool considerObstacles = true ) {
		
		// Mathf.Lerp clamps time to [0,1], so distTime runs from 0 to the full path length.
		float distTime = Mathf.Lerp( 0, waypointsDistance, time );
		
		// Without a wpd, time is ignored and the start of the first line is returned.
		if( wpd == null ) {
			wpd = new WPData();
			WayPointLine wpl = waypointLines[0];
			wpd.from = wpl.p0;
			wpd.to = wpl.p1;
			wpd.line = wpl;
			wpd.lineTime = 0;
			return wpd;
		}
		
		float accum = 0;
		foreach( WayPointLine wpl in waypointLines ) {
			
			// With considerObstacles, the walk stops at the first line ending at an OBSTACLE
			// waypoint. Vector3.Lerp clamps, so to lands on that waypoint even when lineTime
			// exceeds 1.
			if( accum +  wpl.distance >= distTime ||
				( considerObstacles == true && wpl.w1.wpi.data.type == WayPointType.OBSTACLE ) ) {
				if( wpd == null ) {
					wpd = new WPData();
				}
				
				float distanceLeft = ( wpl.distance- ( distTime - accum ) );
				
				wpd.line = wpl;
				// For lines of 3 and 5 and time 0.5, distTime is 4 and accum is 3 on the second
				// line. distanceLeft is 4, lineTime 0.2 and totalTime 0.5.
				wpd.lineTime = 1 - distanceLeft * wpl.invDistance;
				wpd.totalTime = ( wpd.line.accDistance + ( distTime - accum ) ) * invWaypointsDistance;
				wpd.to = Vector3.Lerp( wpl.p0, wpl.p1, wpd.lineTime );
				return wpd;
			}
			accum += wpl.distance;
		}
		
		return WPData.NULL;
	}
	
	/// <summary>
	/// Items whose object is gone are dropped. Any item whose object name matches no child
	/// transform is destroyed, then dropped by the second RemoveAll, and the lines are rebuilt.
	/// </summary>
	public void RefreshList() {
		//clean NULL
		waypoints.RemoveAll( item => item.waypointObject == null );
		// on delete WP n'a plus de parent 
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		// on supprime les waypoints dont le rang parent a ete interrompu
		foreach( WayPointItem wpi in waypoints )
		{
			var found = false;
			foreach( Transform t in childTransforms)
			{
				// Matching is by name only, so any child with the same name keeps the item.
				if( t.gameObject.name== wpi.waypointObject.name )
				{
					found = true;
				}
			}
			if( !found )
			{
				DestroyImmediate( wpi.waypointObject );
			}
		}
		waypoints.RemoveAll( item => item.waypointObject == null );
		
		MakeLines();
	}
	
	void OnDrawGizmos() {
		if( waypoints == null || waypoints.Count < 1 ) return;
		
		// Starting with the first item makes the first segment drawn zero-length. After that, each
		// segment joins a waypoint to the one before it.
		WayPointItem lastWPI = waypoints[0];
		foreach( WayPointItem wpi in waypoints ) {
			Gizmos.color = Color.black;
			// The segment ending at currentWaypointLine's end waypoint is drawn yellow; obstacle
			// waypoints get larger red cubes.
			if( currentWaypointLine != null && currentWaypointLine.w1 == wpi.wp ) {
				Gizmos.color = Color.yellow;
			}
			
			float cubeSize = 0.2f;
			// draw line
			Gizmos.DrawLine( lastWPI.waypointObject.transform.position, wpi.waypointObject.transform.position );
			// draw bullet
			Gizmos.color = Color.black;
			if( wpi.data.type == WayPointType.OBSTACLE ) {
				Gizmos.color = Color.red;
				cubeSize = 0.8f;
			}
			
			Gizmos.DrawCube( wpi.waypointObject.transform.position, Vector3.one * cubeSize );
			
			lastWPI = wpi;	
		}
	}
	
	public void Remove (GameObject waypoint)
	{
		WayPointItem item = null;
		// Without a break, the last item holding this object is the one removed. Lines are rebuilt
		// even when nothing matched.
		foreach (WayPointItem it in waypoints) {
			if (it.waypointObject == waypoint)
			{
				item = it;
			}
		}
		
		if (item != null)
		{
			waypoints.Remove(item);
		}
		
		MakeLines ();
	}
	
	/// <summary>
	/// Numbers the waypoints first, so each line's order and index follow list order. Line times
	/// are set in the cumulative pass below, which runs after the total is complete.
	/// </summary>
	void MakeLines() {
		
		waypointLines.Clear();
		// Resetting through the property leaves invWaypointsDistance infinite until the first
		// line's length is added below.
		waypointsDistance = 0;
		
		WayPoint lastWP = null;
		WayPointItem lastWPI = null;
		int i = 0;
		foreach( WayPointItem wpi in waypoints ) {
			wpi.data.index = i;
			++i;
		}

		// Line order counts from 0, so line k joins waypoints k and k+1 and its order equals its
		// start waypoint's index.
		i = 0;
		foreach( WayPointItem wpi in waypoints ) {
			
			if( lastWP != null ) {
				WayPointLine wpl = new WayPointLine();
				wpl.w0 = lastWP;
				wpl.w1 = wpi.wp;
				// These back-references let Update and HeroIsFurtherThan read each waypoint's
				// index through line.w0.wpi.
				wpl.w0.wpi = lastWPI;
				wpl.w1.wpi = wpi;
				waypointsDistance += wpl.distance;
				wpl.order = i;
				++i;
				waypointLines.Add(wpl);
			}
			
			lastWP = wpi.wp;
			lastWPI = wpi;
		}
		
		
		float accum = 0;
		foreach( WayPointLine wpl in waypointLines ) {
			wpl.accDistance = accum;
			// With lines of 3 and 5, the total is 8, times are 0.375 and 0.625, and accTime is 0
			// and 0.375.
			wpl.time = wpl.distance * invWaypointsDistance;
			wpl.accTime = accum * invWaypointsDistance;
			accum += wpl.distance;
		}
		
		sqrwaypointsDistance =  waypointsDistance * waypointsDistance;
		
		if( waypointLines.Count > 0 ) {
			currentWaypointLine = waypointLines[0];
		}
	}
	
	
}
