/*
 * Caches the geometry of the segment between two waypoints: endpoint positions, vector, unit
 * direction, midpoint, length and reciprocal length. Positions are read when w0 or w1 is assigned,
 * so moving a waypoint later needs a reassignment.
 */
using UnityEngine;

public class WayPointLine {
	
	protected WayPoint _w0;
	protected WayPoint _w1;
	protected Vector3 _p0 = Vector3.zero;
	protected Vector3 _p1 = Vector3.zero;
	protected Vector3 _p0p1 = Vector3.zero;
	private Vector3 _direction = Vector3.zero;
	protected Vector3 _center = Vector3.zero;
	public float time;
	public float accTime;
	public float accDistance;
	public int order;
	private float _distance;
	private float _invDistance;


	public WayPoint w0 {
		get {
			return _w0;
		}
		
		set {
			_w0 = value;
			_p0 = value.transform.position;

			setup();
		}
	}

	public WayPoint w1 {
		get {
			return _w1;
		}
		
		set {
			_w1 = value;
			_p1 = value.transform.position;

			setup();
		}
	}

	/// <summary>
	/// Runs after each setter but does nothing until both ends are set. Assigning w0 and then w1
	/// therefore computes the geometry once, on the second assignment.
	/// </summary>
	protected void setup() {
		if (_w0 == null || _w1 == null )
			return;
		
		_p0p1 = _w1.transform.position - _w0.transform.position;
		_direction = _p0p1.normalized;
		_center = Vector3.Lerp (_p0, _p1, 0.5f );
		_distance = _p0p1.magnitude;
		// Coincident waypoints give a length of 0, which makes this float reciprocal infinite.
		_invDistance = 1.0f / _distance;
	}

	public bool valid {
		get {
			return w0 && w1;
		}
	}

	public Vector3 p0 {
		get {
			return _p0;
		}
	}
	public Vector3 p1 {
		get {
			return _p1;
		}
	}
	public Vector3 p0p1 {
		get {
			return _p0p1;
		}
	}
	public Vector3 direction {
		get {
			return _direction;
		}
	}
	public Vector3 center {
		get {
			return _center;
		}
	}
	public float distance {
		get {
			return _distance;
		}
	}
	public float invDistance {
		get {
			return _invDistance;
		}
	}

}
