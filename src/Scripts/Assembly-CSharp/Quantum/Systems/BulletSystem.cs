/*
 * Renders bullet trails from simulation state onto Unity LineRenderers. ApplyVisuals places each
 * bullet's transform and passes its recorded positions to the gradient-building routine. That
 * routine shares preallocated alpha-key arrays, position arrays and one Gradient through static
 * fields, so every call overwrites the same buffers before handing them to the renderer. Further
 * helpers trim a polyline to a maximum length, compute a bounce direction for two colliding
 * bullets, and scale bullet speed over match time.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

public static class BulletSystem {

  public static readonly int TintColor = Shader.PropertyToID("_TintColor");
  static ContactFilter2D _levelFilter;
  /// <summary>
  /// Indexed by the number of faded ends (0, 1 or 2), giving exactly 2, 4 or 6 alpha keys, so every
  /// slot is filled on each use.
  /// </summary>
  static GradientAlphaKey[][] _cachedKeys;
  /// <summary>
  /// Indexed by point count (0 to 11). Each array is exactly that long, so SetPositions receives no
  /// stale trailing points. A point count above 11 goes out of range.
  /// </summary>
  static Vector3[][] _cachedPositions;
  static float[] _cachedSegementLengths = new float[4];
  /// <summary>
  /// White colour keys never change. Only the alpha keys are replaced before each assignment to a
  /// line.
  /// </summary>
  static Gradient _cachedGradient;
  
  static BulletSystem() {
    // Without loaded assets the constructor exits early and the cached fields keep their defaults,
    // so later calls that index them would fail.
    if (Game.Assets == null) {
      return;
    }
    
    _levelFilter = new ContactFilter2D() { useTriggers = false };
    _levelFilter.SetLayerMask(Game.Assets.LevelMask);
    
    _cachedKeys = new GradientAlphaKey[3][];
    for (int i = 0; i < 3; i++) {
      _cachedKeys[i] = new GradientAlphaKey[i * 2 + 2];
    }

    _cachedPositions = new Vector3[12][];
    for (int i = 0; i < _cachedPositions.Length; i++) {
      _cachedPositions[i] = new Vector3[i];
    }

    _cachedGradient = new Gradient() {
      colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) }
    };
  }
  
  public static unsafe void ApplyVisuals(Frame f, LocalComponents localComponents) {
    BulletIterator bullets = f.GetAllBullets();
    while (bullets.Next()) {
      Bullet* bullet = bullets.Current;
      BulletReference reference = localComponents.GetLocalBullet(bullet->EntityRef).Reference;
      reference.transform.SetPositionAndRotation(bullet->Transform2D.Position.ToUnityVector3(), bullet->Transform2D.Rotation.ToUnityQuaternion());

      InlineArrayListFPVector2 positions = bullet->BulletComponent.Positions;
      // Capped at 11 so the point count always has a matching entry in _cachedPositions, since no
      // faded ends are added here.
      int count = Mathf.Min(positions.Count, _cachedPositions.Length - 1);
      float totalLength = 0;
      for (int i = 1; i < count; i++) {
        totalLength += (positions[i] - positions[i - 1]).Magnitude.AsFloat;
      }

      for (int i = 0; i < reference.LineRenderers.Length; i++) {
        LineRenderer line = reference.LineRenderers[i];
        // Only the first renderer is used. A trail needs at least two points, so a single-position
        // bullet shows no line.
        line.enabled = i == 0 && count > 1;
        if (line.enabled) {
          SetLineRendererPositionsAndColors(line, positions, 0, count, totalLength, 0, 0);
        }
      }
    }
  }

  /// <summary>
  /// Trims a polyline in place so the summed length of its drawn segments stops at maxLength. Steps
  /// whose end index appears in segmentIndicies are gaps between separate segments: they are
  /// skipped, not counted, and move on to the next listed index. Example: points at x = 0, 1, 3
  /// with maxLength 2 give a total of 3 at i = 1. The count becomes 3, and the last point is pulled
  /// back by the overshoot of 1 to x = 2.
  /// </summary>
  public static void MovePositions(FixedSizeList<Vector3> positions, FixedSizeList<int> segmentIndicies, float maxLength) {
    float totalLength = 0;
    int positionCount = positions.Count;
    // Starts at entry 1 when at least two indices exist, otherwise at entry 0.
    int segmentIndex = Mathf.Min(segmentIndicies.Count - 1, 1);
    for (int i = 0; i < positions.Count - 1; i++) {
      if (segmentIndicies[segmentIndex] == (i + 1)) {
        if (segmentIndex < segmentIndicies.Count - 1) {
          segmentIndex++;
        }
        continue;
      }        
      float distance = Vector3.Distance(positions[i], positions[i + 1]);
      totalLength += distance;
      if (totalLength > maxLength) {
        positionCount = i + 2;
        break;
      }
    }

    positions.Count = positionCount;
    
    // Need to correct last position if max length reached
    if (totalLength > maxLength) {
      Vector3 shortenVector = positions[positionCount - 1] - positions[positionCount - 2];
      float newLength = shortenVector.magnitude - (totalLength - maxLength);
      positions[positionCount - 1] = positions[positionCount - 2] + shortenVector.normalized * newLength;
    }
  }
  
  /// <summary>
  /// Draws positions[startIndex..onePastLastIndex) and optionally hides a fraction of each end. The
  /// alpha keys trace a straight fade from 1 at the start to 0 at the end. A hidden front holds
  /// alpha 0 up to invisibleFront, then resumes at 1 - invisibleFront, the value the straight fade
  /// would have there. A hidden back ends at invisibleBack at time 1 - invisibleBack. Each hidden
  /// end also adds two extension points, so the range needs at least two positions.
  /// </summary>
  public static void SetLineRendererPositionsAndColors(LineRenderer line, InlineArrayListFPVector2 positions, int startIndex, int onePastLastIndex, float totalLength, float invisibleFront, float invisibleBack) {
    int invisiblePositions = 0;
    if (invisibleFront > 0) {
      invisiblePositions++;
    }
    if (invisibleBack > 0) {
      invisiblePositions++;
    }

    GradientAlphaKey[] keys = _cachedKeys[invisiblePositions];

    int keyIndex = 0; 
    if (invisibleFront > 0) {
      keys[keyIndex++] = new GradientAlphaKey(0, 0);
      keys[keyIndex++] = new GradientAlphaKey(0, invisibleFront - 0.01f);
      keys[keyIndex++] = new GradientAlphaKey(1 - invisibleFront, invisibleFront);
    }
    else {
      keys[keyIndex++] = new GradientAlphaKey(1, 0);
    }
    
    if (invisibleBack > 0) {
      float invisibleBackStart = 1 - invisibleBack;
      keys[keyIndex++] = new GradientAlphaKey(invisibleBack, invisibleBackStart);
      keys[keyIndex++] = new GradientAlphaKey(0, invisibleBackStart + 0.01f);
    }
    keys[keyIndex++] = new GradientAlphaKey(0, 1);

    // Example: 4 positions with only a front fraction of 0.2 give 6 points and keys (0,0),
    // (0,0.19), (0.8,0.2), (0,1).
    int elementCount = onePastLastIndex - startIndex + invisiblePositions * 2;
    int pointCount = line.positionCount = elementCount;

    Vector3[] vpositions = _cachedPositions[pointCount];
    int index = 0;
    
    // First point is moved at the end of visually invisible tail
    if (invisibleFront > 0) {
      // The direction points from the second point back past the first. The tail is therefore
      // extended behind the start by the hidden fraction of the total length, plus a short 0.07
      // step.
      Vector3 dirVec = (positions[startIndex] - positions[startIndex + 1]).Normalized.ToUnityVector3();
      Vector3 sizeVec = dirVec * totalLength * invisibleFront;
      vpositions[index++] = (positions[startIndex]).ToUnityVector3() + sizeVec;
      vpositions[index++] = (positions[startIndex]).ToUnityVector3() + dirVec * .07f;
    } 
    
    for (int i = startIndex; i < onePastLastIndex; i++) {
      vpositions[index++] = (positions[i]).ToUnityVector3();
    }

    // Add an additional point for visually nice end point
    if (invisibleBack > 0) {
      int vLastPositionI = onePastLastIndex - 1;
      Vector3 dirVec = (positions[vLastPositionI] - positions[vLastPositionI - 1]).Normalized.ToUnityVector3();
      Vector3 sizeVec = dirVec * totalLength * invisibleBack;
      vpositions[index++] = (positions[vLastPositionI]).ToUnityVector3() + dirVec * .07f;
      vpositions[index++] = (positions[vLastPositionI]).ToUnityVector3() + sizeVec;
    }

    _cachedGradient.alphaKeys = keys;
    line.colorGradient = _cachedGradient;
    line.positionCount = pointCount;
    line.SetPositions(vpositions);
  }
  
  /// <summary>
  /// Same layout as SetLineRendererPositionsAndColors but for Vector3 lists. At the front edge the
  /// alpha equals invisibleFront, and at the back edge it equals 1 - invisibleBack, rather than
  /// following the straight fade.
  /// </summary>
  public static void SetLineRendererPositions(LineRenderer line, FixedSizeList<Vector3> positions, int startIndex, int onePastLastIndex, float totalLength, float invisibleFront, float invisibleBack) {
    int invisiblePositions = 0;
    if (invisibleFront > 0) {
      invisiblePositions++;
    }

    if (invisibleBack > 0) {
      invisiblePositions++;
    }

    GradientAlphaKey[] keys = _cachedKeys[invisiblePositions];

    int keyIndex = 0;
    if (invisibleFront > 0) {
      keys[keyIndex++] = new GradientAlphaKey(0, 0);
      keys[keyIndex++] = new GradientAlphaKey(0, invisibleFront - 0.01f);
      keys[keyIndex++] = new GradientAlphaKey(invisibleFront, invisibleFront);
    } else {
      keys[keyIndex++] = new GradientAlphaKey(1, 0);
    }

    if (invisibleBack > 0) {
      float invisibleBackStart = 1 - invisibleBack;
      keys[keyIndex++] = new GradientAlphaKey(invisibleBackStart, invisibleBackStart);
      keys[keyIndex++] = new GradientAlphaKey(0, invisibleBackStart + 0.01f);

    }
    keys[keyIndex++] = new GradientAlphaKey(0, 1);

    int elementCount = onePastLastIndex - startIndex + invisiblePositions * 2;
    int pointCount = line.positionCount = elementCount;
    
    Vector3[] vpositions = _cachedPositions[pointCount];
    int index = 0;

    // First point is moved at the end of visually invisible tail
    if (invisibleFront > 0) {
      Vector3 dirVec = (positions[startIndex] - positions[startIndex + 1]).normalized;
      Vector3 sizeVec = dirVec * totalLength * invisibleFront;
      vpositions[index++] = positions[startIndex] + sizeVec;
      vpositions[index++] = positions[startIndex] + dirVec * .07f;
    }

    for(int i = startIndex; i < onePastLastIndex; i++) {
      vpositions[index++] = positions[i];
    }

    // Add an additional point for visually nice end point
    if (invisibleBack > 0) {
      int vLastPositionI = onePastLastIndex - 1;
      Vector3 dirVec = (positions[vLastPositionI] - positions[vLastPositionI - 1]).normalized;
      Vector3 sizeVec = dirVec * totalLength * invisibleBack;
      vpositions[index++] = positions[vLastPositionI] + dirVec * .07f;
      vpositions[index++] = positions[vLastPositionI] + sizeVec;
    }

    _cachedGradient.alphaKeys = keys;
    line.colorGradient = _cachedGradient;
    line.positionCount = pointCount;
    line.SetPositions(vpositions);
  }

  /// <summary>
  /// xunit points from c2 to c1, and yunit is perpendicular to it. Candidate1 keeps v1's motion
  /// along yunit and takes v2's motion along xunit. Candidate2 mirrors v1 across yunit. The longer
  /// one is returned, and the result is not normalised. Example: xunit (1,0), v1 (-1,0) and a zero
  /// v2 give candidate1 zero and candidate2 (1,0), which is returned.
  /// </summary>
  public static Vector2 CalculateBulletReflection(Vector2 c1, Vector2 c2, Vector2 v1, Vector2 v2) {
    Vector2 xunit = (c1 - c2).normalized;
    Vector2 yunit = new Vector2(xunit.y, -xunit.x);

    float yComponent = Vector2.Dot(yunit, v1.normalized);
    float xComponent = Vector2.Dot(xunit, v2.normalized); // [-1, 1]

    Vector2 candidate1 = yunit * yComponent + xunit * xComponent;
    Vector2 candidate2 = v1.normalized - 2f * xunit * Vector2.Dot(xunit, v1.normalized);

    return candidate2.sqrMagnitude > candidate1.sqrMagnitude ? candidate2 : candidate1;
  }

  /// <summary>
  /// Moves both points a fraction t along their velocities to estimate the contact centres before
  /// computing the bounce.
  /// </summary>
  public static Vector2 CalculateBulletReflection(Vector2 p1, Vector2 p2, Vector2 v1, Vector2 v2, float t) {
    var c1 = Vector2.Lerp(p1, p1 + v1, t);
    var c2 = Vector2.Lerp(p2, p2 + v2, t);

    return CalculateBulletReflection(c1, c2, v1.normalized, v2.normalized);
  }

  public static float BulletSpeedMultiplier(float time) {
    if (UserSettings.FasterBullets) {
      // Example: initial delay 2 (120 after multiplying by 60), sequential 30, time 150 and
      // increase 20 give 1 interval and a multiplier of 1.2. Exactly at 120 there are 0 intervals,
      // so the result is 1.
      int intervals = Mathf.CeilToInt((time - UserSettings.FasterBulletInitialDelay * 60) / UserSettings.FasterBulletSequentialDelay);
      if (intervals > 0) {
        return 1 + intervals * (UserSettings.BulletSpeedIncrease / 100f);
      }
    }
    return 1;
  }
}
