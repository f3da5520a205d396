using UnityEngine;
using System.Collections.Generic;

public static class Triangulate {
	// this is just a clever way of telling if the vertices 
	// are wound clockwise or counter-clockwise
	// see: http://answers.google.com/answers/threadview/id/428433.html
	static float Area(List<Vector3> points) {

		int n = points.Count;
		
		float area = 0.0f;
		
		for( int p = n - 1, q = 0; q < n; p = q++ )
		{
			Vector3 pval = points[p];
			Vector3 qval = points[q];
			area += pval.x * qval.y - qval.x * pval.y;
		}
		
		return ( area * 0.5f );
	}
	
	
	// triangulates a simple polygon without holes
	public static int[] Points(List<Vector3> points) {

		List<int> indices = new List<int>();
		
		int n = points.Count;
		
		if( n < 3 )
			return indices.ToArray();
		
		int[]  polygon  = new int[n];
		
		// polygon holds point indices in counter-clockwise order so that Snip's convexity test has
		// one fixed sign.
		if ( Area(points) > 0 ) {
			for( int v = 0; v < n; v++ )
				polygon[v] = v;
		}
		else {
			for( int v = 0; v < n; v++ )
				polygon[v] = (n - 1) - v;
		}
		
		int nv = n;
		
		// After 2 * nv tries without finding an ear, the loop gives up and returns the triangles
		// found so far.
		int  count = 2 * nv;
		int  m = 0;
		for( int v = nv - 1; nv > 2; ) 
		{
			// if we loop, it is probably a non-simple polygon
			if ( ( count-- ) <= 0 )
				break;
			
			// three consecutive vertices in current polygon, <u,v,w>
			int u = v;    if ( nv <= u ) u = 0;     // previous
			    v = u + 1;if ( nv <= v ) v = 0;     // new v    
			int w = v + 1;if ( nv <= w ) w = 0;     // next    
			if ( Snip(points,u,v,w,nv,polygon) ) 
			{
				int a,b,c,s,t;
				
				// true names of the vertices
				a = polygon[u]; b = polygon[v]; c = polygon[w];
				
				// output triangle
				indices.Add( a );
				indices.Add( b );
				indices.Add( c );
	
				m++;
				
				// remove v from remaining polygon
				for( s = v, t = v + 1; t < nv; s++, t++ )
					polygon[s] = polygon[t]; nv--;
				
				// resest error detection counter
				count = 2 * nv;
			}
		}
		
		// Reversing the whole list flips the winding of every emitted triangle.
		indices.Reverse();
		return indices.ToArray();
	}

	static bool Snip(List<Vector3> points, int u, int v, int w, int n, int[] polygon) {
		
		int p;
		
		Vector3  A = points[polygon[u]];
		Vector3  B = points[polygon[v]];
		Vector3  C = points[polygon[w]];
		
		// Rejects reflex corners and near-collinear ones, whose cross product is below
		// Mathf.Epsilon.
		if ( Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((C.x - A.x) * (B.y - A.y))) ) {
			return false;
		}
		
		for( p = 0; p < n; p++ )
		{
			if( (p == u) || (p == v) || (p == w) ) {
				continue;
			}
			
			Vector3 P = points[polygon[p]];
			
			// Any remaining vertex inside the candidate triangle means it is not an ear.
			if ( InsideTriangle( (Vector2)A, (Vector2)B, (Vector2)C, (Vector2)P) ) {
				return false;
			}
		}
		
		return true;
	}
	
	static bool InsideTriangle( Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
		
		ax = C.x - B.x;  ay = C.y - B.y;
		bx = A.x - C.x;  by = A.y - C.y;
		cx = B.x - A.x;  cy = B.y - A.y;
		apx= P.x - A.x;  apy= P.y - A.y;
		bpx= P.x - B.x;  bpy= P.y - B.y;
		cpx= P.x - C.x;  cpy= P.y - C.y;
		
		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		// Points exactly on an edge count as inside, so touching vertices also block an ear.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
