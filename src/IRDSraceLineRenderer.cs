/*
 * Builds a flat ribbon of quads that follows the racing line, lifted slightly above the road and
 * tilted to match the track's bank. Start makes one mesh object per segment, each carrying an
 * IRDSraceLineRendererUpdate that later tints it, then walks the RacingLine child transforms in
 * order. For each one it measures the bank from the nearest right and left track-limit points,
 * passes the tilted position and up vector to AddRaceLine, and calls drawMesh to rebuild that
 * segment's mesh. AddRaceLine keeps points in a fixed-size ring, each linked to its predecessor,
 * and drawMesh turns each linked pair into one quad.
 */
using UnityEngine;

public class IRDSraceLineRenderer : MonoBehaviour {

	public int raceLineLength = 1024;
	public float width = 0.275f;
	
	/// <summary>
	/// One mesh-holding child object per segment; drawMesh(g) writes into Mark[g], so g doubles as
	/// the index here.
	/// </summary>
	GameObject[] Mark = null;
	public Shader raceLineShared = null;
	/// <summary>
	/// Distance each point is lifted along its normal so the ribbon sits above the road surface.
	/// </summary>
	public float lineHeight = 0.02f;
	public float angleFading = 0.1f;
	
	/// <summary>
	/// index holds the ring position of the previous point, or -1 for a point that starts the line;
	/// leftPos and rightPos are the ribbon's two edges at this point.
	/// </summary>
	class RaceLinePoint
	{
		public Vector3 position = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 leftPos = Vector3.zero;
		public Vector3 rightPos = Vector3.zero;
		public float fade = 0.0f;
		public int index = 0;
	}
	
	/// <summary>
	/// Replaced in Start by a ring of raceLineLength preallocated points that AddRaceLine
	/// overwrites in turn.
	/// </summary>
	RaceLinePoint[] raceLine = new RaceLinePoint[3];
	int currIndex = 0;
	
	/// <summary>
	/// Total number of points ever added; the ring slot is rlIndex modulo raceLineLength.
	/// </summary>
	int rlIndex = 0;
	/// <summary>
	/// Set by AddRaceLine and cleared by drawMesh, so a drawMesh call with no new point since the
	/// last one leaves the mesh alone.
	/// </summary>
	bool meshDirty = false;
	
	void Awake()
	{
		
	}
	
	// Use this for initialization
	void Start () {


	    IRDSWPManager WPManager = (IRDSWPManager)GameObject.FindObjectOfType(typeof(IRDSWPManager));
		
		Mark = new GameObject[WPManager.GetNumsegments()];

        raceLine = new RaceLinePoint[raceLineLength];
        for (int i = 0; i < raceLineLength; i++)
            raceLine[i] = new RaceLinePoint();

        // One mesh object per segment; waypointIndex ties each to the waypoint it tints.
        for (int t = 0; t < WPManager.numSegments; t++)
        {
            Mark[t] = new GameObject();
            Mark[t].AddComponent<MeshFilter>();
            Mark[t].AddComponent<MeshRenderer>();
            Mark[t].AddComponent<IRDSraceLineRendererUpdate>();
            Mark[t].GetComponent<MeshRenderer>().material = new Material(raceLineShared);
            Mark[t].GetComponent<MeshRenderer>().material.SetColor("_Color", Color.cyan);
            Mark[t].GetComponent<MeshRenderer>().material.SetColor("_Emission", Color.cyan);
            Mark[t].GetComponent<MeshRenderer>().material.SetColor("_Spec", Color.black);
            Mark[t].GetComponent<MeshRenderer>().material.mainTexture = transform.renderer.material.mainTexture;
            Mark[t].transform.parent = transform;
            Mark[t].name = "RaceLine" + t;

            Mark[t].renderer.castShadows = false;
            Mark[t].renderer.receiveShadows = false;
            Mark[t].GetComponent<IRDSraceLineRendererUpdate>().waypointIndex = t;

        }
        // k carries the ring index of the last added point into the next AddRaceLine call; -1
        // makes the first point start a new line.
        int k = -1;
        int g = 1;

        // GetComponentsInChildren also returns each parent's own transform, and the loop below
        // walks this array in hierarchy order.
        Transform[] racingLinePoints = GameObject.Find("RacingLine").GetComponentsInChildren<Transform>();
        Transform[] racingLimitRightPoints = GameObject.Find("trackLimitRight").GetComponentsInChildren<Transform>();
        Transform[] racingLimitLeftPoints = GameObject.Find("trackLimitLeft").GetComponentsInChildren<Transform>();


        //HEIGHT CALCULATE FOR EACH SEGMENT
        foreach (Transform child in racingLinePoints)
        {

            // g indexes the nearestRightLimitPoint and nearestLeftLimitPoint tables; when it runs
            // past their end it wraps to 1, and entry 0 is never used.
            if (g >= IRDSWPManager.nearestRightLimitPoint.Length) g = 1;

            if (g != 0)
            {
                
                // The bank is read by aiming the nearest right limit point at the nearest left one
                // and taking that rotation's pitch; the limit point and this racing-line point are
                // both restored afterwards, so the scene transforms end unchanged.
                Quaternion originalPointRotation = child.rotation;
                Quaternion racingLimitRotation = racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation;

                racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].LookAt(racingLimitLeftPoints[IRDSWPManager.nearestLeftLimitPoint[g]]);

                float angleRailEulerX = racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation.eulerAngles.x;
                racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation = racingLimitRotation;
                // The point keeps its own pitch and heading but takes the rail pitch as its roll,
                // so child.up tilts across the track like the road surface.
                racingLimitRotation = Quaternion.Euler(child.rotation.eulerAngles.x, child.rotation.eulerAngles.y, angleRailEulerX);
                child.rotation = racingLimitRotation;

                k = AddRaceLine(child.position, child.up, k);

                child.rotation = originalPointRotation;
                drawMesh(g);
            }

            g++;
        }
        //FINAL HEIGHT CALCULATE FOR ARMCO INCREASES AT CIRCUIT END
        {

            // When GR is set, one more point is added at racingLinePoints[2], linked to the last
            // point of the loop above, with g wrapping to 2 instead of 1.
            if (WPManager.GR)
            {

                Quaternion originalPointND = racingLinePoints[2].rotation;




                if (g >= IRDSWPManager.nearestRightLimitPoint.Length) g = 2;



                Quaternion rod = racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation;


                racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].LookAt(racingLimitLeftPoints[IRDSWPManager.nearestLeftLimitPoint[g]]);

                float angleRail = racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation.eulerAngles.x;
                racingLimitRightPoints[IRDSWPManager.nearestRightLimitPoint[g]].rotation = rod;
                rod = Quaternion.Euler(racingLinePoints[2].rotation.eulerAngles.x, racingLinePoints[2].rotation.eulerAngles.y, angleRail);
                racingLinePoints[2].rotation = rod;



                k = AddRaceLine(racingLinePoints[2].position, racingLinePoints[2].up, k);

                racingLinePoints[2].rotation = originalPointND;

                drawMesh(g);
            }

        }

	}
	
	/// <summary>
	/// Writes pos lifted by lineHeight into the next ring slot and links it to lastIndex; the
	/// returned index is what callers pass back as lastIndex for the next point.
	/// </summary>
	public int AddRaceLine(Vector3 pos, Vector3 normal,int lastIndex)
	{
		RaceLinePoint point = raceLine[rlIndex % raceLineLength];
		point.position = pos + normal * lineHeight;
		point.normal = normal;
		point.index = lastIndex;

		if(lastIndex != -1){
			RaceLinePoint prev = raceLine[lastIndex % raceLineLength];
			
			var direction = (point.position - prev.position); 
			
			// Crossing the travel direction with the surface normal gives a sideways vector across
			// the track; with width 0.275 each edge lies 0.1375 from the centre.
			var tangent = Vector3.Cross(direction, normal).normalized;
			
			point.leftPos = point.position + tangent * width * 0.5f;
			point.rightPos = point.position - tangent * width * 0.5f;
			
			point.tangent = new Vector4(tangent.x,tangent.y,tangent.z, 1.0f);
			
			// A point that started the line has no direction of its own, so it borrows this
			// tangent; its edges are set from this point's position.
			if(prev.index == -1){
				prev.tangent = point.tangent;
				prev.leftPos = point.position + tangent * width * 0.5f;
				prev.rightPos = point.position - tangent * width * 0.5f;
			}
		}
		rlIndex++;
		meshDirty = true;
	
		// rlIndex was already advanced, so this is the index just written; it is left unwrapped so
		// drawMesh can compare it against rlIndex - raceLineLength.
		return (rlIndex - 1);
	}
	
	
	/// <summary>
	/// Rebuilds Mark[w]'s mesh from scratch with one quad per stored point whose predecessor is
	/// still in the ring window, so each segment mesh holds every such quad added so far.
	/// </summary>
	void drawMesh(int w)
	{
		if(!meshDirty)
			return;
		
		meshDirty = false;
		
		var mesh = Mark[w].GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		
		int quad = 0;
		
		// Counting first sizes the arrays exactly; a predecessor counts only if its index exceeds
		// rlIndex - raceLineLength, so with 1024 slots and rlIndex 1030 predecessors must be 7 or
		// more.
		for(int i = 0; i < rlIndex && i < raceLineLength; i++){
			if(raceLine[i].index != -1 && raceLine[i].index > rlIndex - raceLineLength){
				quad ++;
			}
		}
		
		var verts = new Vector3[quad * 4];
		var normals = new Vector3[quad * 4];
		var tangents = new Vector4[quad * 4];
		var colors = new Color[quad * 4];
		var uvs = new Vector2[quad * 4];
		var tris = new int[quad * 6];
		

		//a mesh piece has 4 vertices, 6 vertex indexes [triangle1 =0,1,2 ;triangle2 = 3,4,5], 4 colors and 4 UV (one per vertex)
		quad = 0;
		for(int i = 0; i < rlIndex && i < raceLineLength; i++){
			if(raceLine[i].index != -1 && raceLine[i].index > rlIndex - raceLineLength){
				RaceLinePoint pp = raceLine[i];
				// p is the earlier point and pp the later one, so vertices 0 and 1 form the quad's
				// back edge and 2 and 3 its front edge.
				RaceLinePoint p = raceLine[pp.index % raceLineLength];

				verts[quad * 4] = p.leftPos;
				verts[quad * 4 + 1] = p.rightPos;
				verts[quad * 4 + 2] = pp.leftPos;
				verts[quad * 4 + 3] = pp.rightPos;
				
				normals[quad * 4] = p.normal;
				normals[quad * 4 + 1] = p.normal;
				normals[quad * 4 + 2] = pp.normal;
				normals[quad * 4 + 3] = pp.normal;
				
				tangents[quad * 4] = p.tangent;
				tangents[quad * 4 + 1] = p.tangent;
				tangents[quad * 4 + 2] = pp.tangent;
				tangents[quad * 4 + 3] = pp.tangent;
				
				colors[quad * 4] = Color.black;
				colors[quad * 4 + 1] = Color.black;
				colors[quad * 4 + 2] = Color.black;
				colors[quad * 4 + 3] = Color.black;
				
				// u runs across the ribbon and v along it, so each quad shows the whole texture
				// once.
				uvs[quad * 4] = new Vector2(0.0f, 0.0f);
				uvs[quad * 4 + 1] = new Vector2(1.0f, 0.0f);
				uvs[quad * 4 + 2] = new Vector2(0.0f, 1.0f);
				uvs[quad * 4 + 3] = new Vector2(1.0f, 1.0f);
				
				// Indices are stored out of slot order, giving triangles (0,2,1) and (2,3,1); this
				// winding decides which face is visible.
				tris[quad * 6] = quad * 4;
				tris[quad * 6 + 2] = quad * 4 + 1;
				tris[quad * 6 + 1] = quad * 4 + 2;
				
				tris[quad * 6 + 3] = quad * 4 + 2;
				tris[quad * 6 + 5] = quad * 4 + 1;
				tris[quad * 6 + 4] = quad * 4 + 3;
				
				quad ++;
			}
		}
		
		// Vertices go in before triangles, since the mesh rejects triangle indices beyond its
		// current vertex count.
		mesh.vertices = verts;
		mesh.normals= normals;
		mesh.tangents= tangents;
		mesh.triangles= tris;
		mesh.colors= colors;
		mesh.uv= uvs;
		
	}
	
}
