/*
 * Recognizes circular touch strokes and, on a good enough match, asks the CGUIEcurie on the same
 * object to increase its brush at the stroke's center. Update samples the single touch's position
 * each frame into _alPoints and hands the batch to StartRecognizer every _fSampleRate seconds and
 * again when the touch ends. StartRecognizer resamples the stroke, rotates it about its centroid,
 * scales it to a square and centres it on the origin. GestureMatch then compares it with two
 * stored templates over a range of rotations. Input is ignored until EnableInput is called, and
 * Start must run first to build the point list and templates.
 */
using UnityEngine;
using System.Collections;

public class CCircleRecognizer : MonoBehaviour 
{
	CGUIEcurie _guiEcurie;

	/// <summary>
	/// Raw screen positions of the current batch, one per frame while touching; cleared after each
	/// recognition pass.
	/// </summary>
	ArrayList _alPoints;  
	// Auxiliar vectors
	Vector2 _v2Auxiliar = Vector2.zero;
	/// <summary>
	/// Screen-space centroid of the latest resampled stroke, set by StartRecognizer before rotation
	/// and passed to IncreaseBrush on a match.
	/// </summary>
	Vector2 _v2Center = Vector2.zero;
	bool _bIsTouching;
	bool _bEnableInput;
	/// <summary>
	/// Two point lists of 64 entries each; GestureMatch reports index 0 as clockwise and index 1 as
	/// counter-clockwise.
	/// </summary>
	ArrayList alCircleTemplates;

	[SerializeField]
	float _fPrecisionRate = 0.7F;
	[SerializeField]
	int _iMaxPoints = 64; 
	[SerializeField]
	int _iSizeOfScaleRect = 500; 
	[SerializeField]
	int _iCompareDetail = 15; 
	[SerializeField]
	int _iAngleRange = 45; 
	[SerializeField]
	float _fSampleRate = 0.5F; // Time between samples
	/// <summary>
	/// Time at which the current batch began; reset after every recognition pass.
	/// </summary>
	float fStartTime;
	Vector2 v2Point = Vector2.zero;

	public bool IsInputEnabled()
	{
		return _bEnableInput;
	}

	public void EnableInput()
	{
		_bEnableInput = true;
	}

	// A touch still down when input stops is dropped, so that Update does not read it once gone
	public void DisableInput()
	{
		_bEnableInput = false;
		_bIsTouching = false;
		_alPoints.Clear();
	}

	// Use this for initialization
	void Start()
	{
		_guiEcurie = GetComponent< CGUIEcurie >();
			
		_alPoints = new ArrayList();
			
		ArrayList alCircleClockWise = new ArrayList( new Vector2[]{(new Vector2(-249.8f,0f)),(new Vector2(-246.6f,25.1f)),(new Vector2(-239.3f,50.1f)),(new Vector2(-229.6f,74.1f)),(new Vector2(-219.1f,97.7f)),(new Vector2(-207.9f,120.9f)),(new Vector2(-195.6f,143.4f)),(new Vector2(-180.9f,163.8f)),(new Vector2(-159.7f,174.9f)),(new Vector2(-137.5f,183.9f)),(new Vector2(-115.4f,193.2f)),(new Vector2(-93.7f,203.7f)),(new Vector2(-71.6f,213.3f)),(new Vector2(-49.2f,222.1f)),(new Vector2(-26.1f,227.7f)),(new Vector2(-2.5f,230.6f)),(new Vector2(21.2f,231.1f)),(new Vector2(44.7f,228.3f)),(new Vector2(68.3f,224.9f)),(new Vector2(91.1f,218.2f)),(new Vector2(113.1f,208.3f)),(new Vector2(134.4f,196.6f)),(new Vector2(154.8f,183.2f)),(new Vector2(173f,166.4f)),(new Vector2(190.2f,148.2f)),(new Vector2(205.8f,128.5f)),(new Vector2(219.4f,106.9f)),(new Vector2(232f,84.7f)),(new Vector2(241.7f,60.7f)),(new Vector2(247.7f,35.3f)),(new Vector2(250.2f,9.1f)),(new Vector2(247.5f,-17f)),(new Vector2(240.8f,-42.1f)),(new Vector2(230.9f,-66f)),(new Vector2(220.3f,-89.6f)),(new Vector2(207.5f,-111.6f)),(new Vector2(192.9f,-132.3f)),(new Vector2(177.1f,-151.9f)),(new Vector2(160.8f,-171f)),(new Vector2(143.9f,-189.5f)),(new Vector2(126.3f,-207.2f)),(new Vector2(108.5f,-224.5f)),(new Vector2(89.6f,-240.4f)),(new Vector2(69.2f,-253.9f)),(new Vector2(47.1f,-263.3f)),(new Vector2(24.2f,-268.4f)),(new Vector2(0.6f,-268.9f)),(new Vector2(-22.3f,-262.9f)),(new Vector2(-43.9f,-252.1f)),(new Vector2(-65.2f,-240.4f)),(new Vector2(-85.7f,-227.3f)),(new Vector2(-103.2f,-210.2f)),(new Vector2(-118.7f,-190.3f)),(new Vector2(-131.1f,-167.9f)),(new Vector2(-141.1f,-144.1f)),(new Vector2(-149.9f,-119.6f)),(new Vector2(-158.6f,-95.1f)),(new Vector2(-166.2f,-70.2f)),(new Vector2(-172f,-44.6f)),(new Vector2(-175.2f,-18.7f)),(new Vector2(-177.1f,7.5f)),(new Vector2(-178.4f,33.7f)),(new Vector2(-180.3f,59.9f)),(new Vector2(-181f,84.7f))});
		ArrayList alCircleCounterClockWise = new ArrayList( new Vector2[]{(new Vector2(-230.4f,0f)),(new Vector2(-246.7f,-17.2f)),(new Vector2(-254.1f,-40.8f)),(new Vector2(-253f,-65f)),(new Vector2(-244f,-88f)),(new Vector2(-230.2f,-109f)),(new Vector2(-213.2f,-127.7f)),(new Vector2(-193.5f,-143.6f)),(new Vector2(-173.3f,-159.2f)),(new Vector2(-151.5f,-172.5f)),(new Vector2(-128.8f,-184.4f)),(new Vector2(-105.6f,-195.7f)),(new Vector2(-82f,-205.9f)),(new Vector2(-57.2f,-213.2f)),(new Vector2(-32.1f,-219.3f)),(new Vector2(-6.5f,-223.9f)),(new Vector2(19.1f,-228.1f)),(new Vector2(44.7f,-232.2f)),(new Vector2(70.4f,-235.1f)),(new Vector2(96.3f,-233.6f)),(new Vector2(122.1f,-230.5f)),(new Vector2(147.2f,-224.3f)),(new Vector2(170.8f,-214.1f)),(new Vector2(191.5f,-199.2f)),(new Vector2(209.1f,-181f)),(new Vector2(222.7f,-160f)),(new Vector2(232.3f,-137f)),(new Vector2(236.9f,-112.6f)),(new Vector2(241.2f,-88.2f)),(new Vector2(245.3f,-63.8f)),(new Vector2(245.9f,-39.1f)),(new Vector2(243.2f,-14.5f)),(new Vector2(238.6f,9.9f)),(new Vector2(232.7f,34f)),(new Vector2(225.1f,57.6f)),(new Vector2(215.7f,80.7f)),(new Vector2(205.2f,103.4f)),(new Vector2(194.6f,125.9f)),(new Vector2(183.1f,148.2f)),(new Vector2(170.3f,169.7f)),(new Vector2(156.4f,190.6f)),(new Vector2(140.5f,210.1f)),(new Vector2(122.6f,228f)),(new Vector2(102f,243f)),(new Vector2(79.4f,255.2f)),(new Vector2(54.3f,261.3f)),(new Vector2(28.7f,264.9f)),(new Vector2(3.1f,262f)),(new Vector2(-22.4f,257.7f)),(new Vector2(-46.3f,248f)),(new Vector2(-68.8f,235.5f)),(new Vector2(-89.4f,220.5f)),(new Vector2(-110.5f,206.2f)),(new Vector2(-130.1f,189.9f)),(new Vector2(-148.9f,172.8f)),(new Vector2(-166f,154.2f)),(new Vector2(-180.1f,133.4f)),(new Vector2(-192.2f,111.6f)),(new Vector2(-204.3f,89.7f)),(new Vector2(-214f,67f)),(new Vector2(-221.5f,43.3f)),(new Vector2(-227f,19.1f)),(new Vector2(-231.4f,-5.3f)),(new Vector2(-235.7f,-29.7f))});

		alCircleTemplates = new ArrayList( new ArrayList[]{alCircleClockWise, alCircleCounterClockWise});
	}

	// Update is called once per frame
	void Update()
	{
		if( _bEnableInput == true )
		{
			// A batch starts only when exactly one touch begins.
			if(Input.touchCount == 1) 
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					_bIsTouching = true;
					fStartTime = Time.time;
				}
			}

			// One point is added per frame, so batch size follows frame rate: at 60 fps and 0.5 s
			// about 30 points are collected before the batch is recognized and restarted.
			if(_bIsTouching == true)
			{			
				v2Point = Input.GetTouch(0).position;
				_alPoints.Add(v2Point);
				if(Time.time - fStartTime > _fSampleRate)
				{
					StartRecognizer(_alPoints);
					_alPoints.Clear();
					fStartTime = Time.time;
				}
			}

		
			// On release, leftover points get a final pass and the stroke state resets.
			if(Input.touchCount > 0) 
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					_bIsTouching = false;
					if(_alPoints.Count > 0)
						StartRecognizer(_alPoints);
					_alPoints.Clear();
					fStartTime = Time.time;
				}
			}
		}
	}

	void StartRecognizer(ArrayList a_alPoints)
	{
		// Resampling first gives every stroke the same point count, which the index-by-index
		// comparison with the templates relies on.
		a_alPoints = OptimizeGesture(a_alPoints, _iMaxPoints);
		_v2Center = GetCenterOfGesture(a_alPoints);
		Vector2 v2AnglePoint = (Vector2) a_alPoints[0];
		// Angle of the vector from the first point to the centroid; rotating by its negative lays
		// that vector along +x, so the first point ends up left of the centroid at the same
		// height.
		float fRadians = Mathf.Atan2(_v2Center.y - v2AnglePoint.y, _v2Center.x - v2AnglePoint.x);
		a_alPoints = RotateGesture(a_alPoints, -fRadians, _v2Center);

		a_alPoints = ScaleGesture(a_alPoints, _iSizeOfScaleRect);
		// Centring after scaling means the comparison does not depend on where on screen the
		// stroke was drawn.
		a_alPoints = TranslateGestureToOrigin(a_alPoints);
		GestureMatch(a_alPoints);
	}

	/// <summary>
	/// Walks the path and emits points spaced fIncrement apart along its length; a path of length
	/// 630 resampled to 64 points gives one point every 10 units.
	/// </summary>
	ArrayList OptimizeGesture(ArrayList a_alPoints, int a_iMaxPoints)
	{
		float fCourseLength = 0;
		float fDistanceGesturePoints;
		ArrayList alOptimizedPoints = new ArrayList();

		fCourseLength = GetTotalGestureLength(a_alPoints);
		float fIncrement = fCourseLength/(a_iMaxPoints - 1);

		alOptimizedPoints.Add((Vector2) a_alPoints[0]);
		float fDistanceSinceLastPoint = 0f;

		for(int i = 1; i < a_alPoints.Count; i++)
		{
			fDistanceGesturePoints = Vector2.Distance((Vector2) a_alPoints[i-1], (Vector2) a_alPoints[i]);
			if((fDistanceSinceLastPoint + fDistanceGesturePoints) >= fIncrement)
			{
				Vector2 v2Point1 = (Vector2) a_alPoints[i-1];
				Vector2 v2Point2 = (Vector2) a_alPoints[i];
				// The new point lies at fraction (fIncrement - fDistanceSinceLastPoint) /
				// fDistanceGesturePoints along the segment: with 4 units carried, spacing 10 and a
				// 12-unit segment it sits half way.
				_v2Auxiliar.x = v2Point1.x + ((fIncrement - fDistanceSinceLastPoint)/fDistanceGesturePoints) * (v2Point2.x - v2Point1.x);
				_v2Auxiliar.y = v2Point1.y + ((fIncrement - fDistanceSinceLastPoint)/fDistanceGesturePoints) * (v2Point2.y - v2Point1.y);
				alOptimizedPoints.Add(_v2Auxiliar);

				//Repeat the last point and insert the new one, so we have the same number of iterations.
				ArrayList alRangeOfElements = a_alPoints.GetRange(i, a_alPoints.Count-i-1);
				Vector2 v2LastPoint = (Vector2) a_alPoints[a_alPoints.Count-1];
				a_alPoints.SetRange(i+1, alRangeOfElements);					
				a_alPoints.Add(v2LastPoint);
				// Putting the interpolated point into the input at i makes the next iteration
				// measure onward from it, so one long segment can yield several points.
				a_alPoints.Insert(i, _v2Auxiliar);
				
				fDistanceSinceLastPoint = 0f;
			}
			else 
			{
				fDistanceSinceLastPoint += fDistanceGesturePoints;
			}
		}

		// Rounding can leave the walk exactly one point short; the path's last point then fills
		// the count.
		if(alOptimizedPoints.Count == a_iMaxPoints - 1)
		{
			alOptimizedPoints.Add((Vector2) a_alPoints[a_alPoints.Count - 1]); 
		}

		return alOptimizedPoints;
	}

	/// <summary>
	/// Standard 2D rotation about a_v3Center, counter-clockwise for positive radians in a y-up
	/// frame; only its x and y are used.
	/// </summary>
	ArrayList RotateGesture(ArrayList a_alPoints, float a_fRadians, Vector3 a_v3Center)
	{		
		ArrayList alRotatedPoints = new ArrayList();
		float fCos = Mathf.Cos(a_fRadians);
		float fSin = Mathf.Sin(a_fRadians);
		
		for(int i = 0; i < a_alPoints.Count; i++)
		{
			Vector2 v2A = (Vector2) a_alPoints[i];
			_v2Auxiliar.x = (v2A.x - a_v3Center.x) * fCos - (v2A.y - a_v3Center.y) * fSin + a_v3Center.x ; 
			_v2Auxiliar.y = (v2A.x - a_v3Center.x) * fSin + (v2A.y - a_v3Center.y) * fCos + a_v3Center.y;
			alRotatedPoints.Add(_v2Auxiliar);
		}

		return alRotatedPoints;
	}

	/// <summary>
	/// Width and height are stretched separately to a_iSize, so an ellipse becomes circle-like;
	/// scaling is about the origin, and the shift this causes is removed by
	/// TranslateGestureToOrigin. A box 250 wide at size 500 doubles every x.
	/// </summary>
	ArrayList ScaleGesture(ArrayList a_alPoints, int a_iSize)
	{
		float fMinX = float.PositiveInfinity;
		float fMaxX = float.NegativeInfinity;
		float fMinY = float.PositiveInfinity;
		float fMaxY = float.NegativeInfinity;

		foreach(Vector2 v2A in a_alPoints)
        {
			if(v2A.x < fMinX)
				fMinX = v2A.x; 
			if(v2A.x > fMaxX) 
				fMaxX = v2A.x;

			if(v2A.y < fMinY) 
				fMinY = v2A.y; 
			if(v2A.y > fMaxY) 
				fMaxY = v2A.y;
        }

		Rect RectBoundingGesture = new Rect(fMinX, fMinY, fMaxX-fMinX, fMaxY-fMinY);

		ArrayList alScaledPoints = new ArrayList();
		foreach(Vector2 v2A in a_alPoints)
		{
			_v2Auxiliar.x = v2A.x * (a_iSize/RectBoundingGesture.width);
			_v2Auxiliar.y = v2A.y * (a_iSize/RectBoundingGesture.height);
			alScaledPoints.Add(_v2Auxiliar);
		}
		return alScaledPoints;
	}
		
	/// <summary>
	/// Subtracts the centroid from every point, leaving the centroid at the origin.
	/// </summary>
	ArrayList TranslateGestureToOrigin(ArrayList a_alPoints)
	{
		Vector2 v2InitialPoint = Vector2.zero;
		Vector2 v2Center = GetCenterOfGesture(a_alPoints);

		ArrayList alTranslatedPoints = new ArrayList();
		foreach(Vector2 v2A in a_alPoints)
		{
			_v2Auxiliar.x = v2A.x + v2InitialPoint.x - v2Center.x;
			_v2Auxiliar.y = v2A.y + v2InitialPoint.y - v2Center.y;
			alTranslatedPoints.Add(_v2Auxiliar);
		}
		return alTranslatedPoints;
	}

	void GestureMatch(ArrayList a_alPoints)
	{			
		float fScore = float.PositiveInfinity;
		int iSelectedTemplate = 0;

		// Test with all the templates stored
		for(int i = 0; i < alCircleTemplates.Count; i++)
		{
			// Each template gets its best distance over the rotation range; the lowest one wins.
			float fDistance = GetDistanceAtOptimalAngle(a_alPoints, (ArrayList) alCircleTemplates[i], -_iAngleRange * Mathf.Deg2Rad, _iAngleRange * Mathf.Deg2Rad);
			if( fDistance < fScore)
			{
				fScore = fDistance;
				iSelectedTemplate = i;
			}
		}

		// Calculate score
		float fMaxScore = 0.5f * Mathf.Sqrt(Mathf.Pow(_iSizeOfScaleRect,2) + (Mathf.Pow(_iSizeOfScaleRect,2)));
		// An average distance of 70 gives 1 - 70 / 353.6, about 0.80, which passes the default
		// 0.7; distances above fMaxScore give negative scores.
		float fNewScore = 1f - fScore/fMaxScore;

		if( fNewScore < _fPrecisionRate)
		{
			Debug.Log("RESULT: NO MATCH. SCORE: " + (Mathf.Round(100 * fNewScore).ToString() + "%"));
		}
		else
		{
			// Called for a match with either template, using the screen-space centroid rather than
			// the normalized points.
			_guiEcurie.IncreaseBrush(_v2Center);
			if(iSelectedTemplate == 0)
			{
				Debug.Log("Clockwise circle detected. PRECISION: " + (Mathf.Round(100*fNewScore).ToString() + "%"));
			}
			else if(iSelectedTemplate == 1)
			{
				Debug.Log("Counter-Clockwise circle detected. PRECISION: " + (Mathf.Round(100*fNewScore).ToString() + "%"));
			}
		}
	}


	/// <summary>
	/// Arithmetic mean of the points.
	/// </summary>
	Vector2 GetCenterOfGesture(ArrayList a_alPoints)
	{
		Vector2 v2Center = Vector2.zero;

		foreach(Vector2 v2Point in a_alPoints)
		{
			v2Center.x += v2Point.x;
			v2Center.y += v2Point.y; 
		}

		v2Center.x = v2Center.x/a_alPoints.Count;
		v2Center.y = v2Center.y/a_alPoints.Count;

		return v2Center;
	}

	/// <summary>
	/// Sum of segment lengths; 0 for fewer than two points.
	/// </summary>
	float GetTotalGestureLength(ArrayList a_alPoints)
	{
		float fCourseLength = 0;
		for(int i = 1; i < a_alPoints.Count; i++)
		{
			fCourseLength += Vector2.Distance((Vector2) a_alPoints[i-1], (Vector2) a_alPoints[i]);
		}
		return fCourseLength;
	}

	/// <summary>
	/// Golden-section search for the rotation minimizing distance, assuming one minimum in the
	/// range; each step shrinks the interval by about 0.618, so 15 steps narrow 90 degrees to under
	/// 0.1 degree with 17 distance evaluations.
	/// </summary>
	float GetDistanceAtOptimalAngle(ArrayList a_alPoints, ArrayList a_alTemplate, float a_fNegativeAngle, float a_fPositiveAngle)
	{
		float fGoldenRatio = 0.5f * (Mathf.Sqrt(5f) - 1f);	// golden ratio
		float x1 = fGoldenRatio * a_fNegativeAngle + (1-fGoldenRatio) * a_fPositiveAngle;
		float f1 = GetDistanceAtAngle(a_alPoints, a_alTemplate, x1);
		float x2 = (1-fGoldenRatio) * a_fNegativeAngle + fGoldenRatio * a_fPositiveAngle;
		float f2 = GetDistanceAtAngle(a_alPoints, a_alTemplate, x2);
		
		for(int i = 0; i < _iCompareDetail; i++)
		{
			// The lower value shows which side holds the minimum; the surviving interior point and
			// its value are reused, so each step costs one new evaluation.
			if(f1 < f2)
			{
				a_fPositiveAngle = x2;
				x2 = x1;
				f2 = f1;
				x1 = fGoldenRatio * a_fNegativeAngle + (1-fGoldenRatio) * a_fPositiveAngle;
				f1 = GetDistanceAtAngle(a_alPoints, a_alTemplate, x1);
			}
			else
			{
				a_fNegativeAngle = x1;
				x1 = x2;
				f1 = f2;
				x2 = (1-fGoldenRatio) * a_fNegativeAngle + fGoldenRatio * a_fPositiveAngle;
				f2 = GetDistanceAtAngle(a_alPoints, a_alTemplate, x2);
			}			
		}

		return Mathf.Min(f1, f2);
	}

	float GetDistanceAtAngle(ArrayList a_alPoints, ArrayList a_alTemplate, float a_fRadians)
	{
		// Rotation is about the stroke's own centroid, which after translation is at the origin.
		Vector2 v2Center = GetCenterOfGesture(a_alPoints);
		ArrayList alRotatedPoints = RotateGesture(a_alPoints, a_fRadians, v2Center);

		return GetGestureTemplateDistance(alRotatedPoints, a_alTemplate);
	}

	/// <summary>
	/// Average distance between points paired by index; the template must have at least as many
	/// points as the stroke.
	/// </summary>
	float GetGestureTemplateDistance(ArrayList a_alPoints, ArrayList a_alTemplate)
	{
		float fDistance = 0f;

		for(int i = 0; i < a_alPoints.Count; i++)
			fDistance += Vector2.Distance((Vector2) a_alPoints[i], (Vector2) a_alTemplate[i]);

		return fDistance/a_alPoints.Count;
	}
}
