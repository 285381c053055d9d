/*
 * Builds the predicted path of a shot and the grid slot it will land in. The constructor
 * circle-casts from the start point along the aim direction. While the newest hit is on the
 * WallRight or WallLeft layer, it reflects the direction off the hit normal and casts again from
 * that hit, so `aimHits` and `directions` grow in step. The hit centroids then become `Waypoints`,
 * and the target slot is resolved from the final hit. The constructor's order matters, because the
 * slot lookup reads `Waypoints`.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimData {

	const float aimRayCastThickness = 0.2f;

	public List<RaycastHit2D> aimHits = new List<RaycastHit2D>();
	public List<Vector3> directions = new List<Vector3>();
	public readonly GridSlot SlotAimingAt;

	public AimData(Vector2 startPosition, Vector2 aimDirection) {
		// A leftward aim (negative x) casts against `hitRightWall`; any other aim casts against
		// `hitLeftWall`.
		LayerMask layerMask = aimDirection.x < 0 ? Slingshot.ss.hitRightWall : Slingshot.ss.hitLeftWall;
		// The cast reaches at most 100 units, and its result can have a null collider when nothing
		// is hit.
		aimHits.Add(Physics2D.CircleCast(startPosition, aimRayCastThickness, aimDirection, 100f, layerMask));
		directions.Add(aimDirection);

		// Both fields are passed in, and the loop appends to them in place.
		BounceAimHits(ref aimHits, ref directions);
		SetWaypoints();
		// Must run after `SetWaypoints`, since the miss case reads the last waypoint.
		SlotAimingAt = GetGridSlotCurrentlyAimingAt();
	}

	public Vector3[] Waypoints { get; private set; }

	public Collider2D ColliderAimingAt {
		get {
			// This is null when the final cast hit nothing.
			return aimHits.LastItem().collider;
		}
	}

	public GridObject GridObjectAimingAt {
		get {
			return ColliderAimingAt.GetComponent<GridObject>();
		}
	}

	public bool IsAimingAtTrigger => ColliderAimingAt != null && ColliderAimingAt.isTrigger;

	public Vector3 LandingAngle {
		get {
			return directions.LastItem();
		}
	}

	public Vector3[] GetWayPointsSnapped() {
		// `Waypoints` always holds at least one entry, because the constructor always adds one
		// hit.
		Vector3[] waypointsSnapped = new Vector3[Waypoints.Length];
		for(int i = 0; i < Waypoints.Length - 1; i++) {
			waypointsSnapped[i] = Waypoints[i];
		}
		// Only the final point is replaced, with the world position of the target slot, so the
		// path ends on the slot rather than on the raw hit.
		waypointsSnapped[Waypoints.Length - 1] = PuzzleGrid.pg.LocalToWorld(SlotAimingAt.localPosition);
		return waypointsSnapped;
	}

	public Vector3 GetLandingSnappedAngle() {
		return GetSnappedAngle(LandingAngle);
	}

	public void DrawDebugGizmos() {
		Gizmos.color = Colors.Cyan;
		for(int i = 0; i < Waypoints.Length; i++) {
			Gizmos.DrawSphere(Waypoints[i], aimRayCastThickness);
		}
		Gizmos.color = Colors.White;
	}

	void BounceAimHits(ref List<RaycastHit2D> rayHits2D, ref List<Vector3> _directions) {
		// The loop stops only when the newest cast hits nothing or hits a collider on any other
		// layer.
		while(rayHits2D[rayHits2D.Count - 1].collider &&
				(rayHits2D[rayHits2D.Count - 1].collider.gameObject.layer == LayerMask.NameToLayer("WallRight") ||
				rayHits2D[rayHits2D.Count - 1].collider.gameObject.layer == LayerMask.NameToLayer("WallLeft"))) {
			// Reflects the previous direction across the wall normal. For example, (1,1) hitting a
			// normal of (-1,0) gives (-1,1), normalized.
			Vector2 bounceAngle = Vector2.Reflect(_directions[_directions.Count - 1], rayHits2D[rayHits2D.Count - 1].normal).normalized;
			LayerMask layerMask = rayHits2D[rayHits2D.Count - 1].collider.gameObject.layer == LayerMask.NameToLayer("WallRight") ? Slingshot.ss.hitRightWall : Slingshot.ss.hitLeftWall;
			// Each bounce cast starts from the previous hit's centroid, which is the circle's
			// center at impact.
			rayHits2D.Add(Physics2D.CircleCast(rayHits2D[rayHits2D.Count - 1].centroid, aimRayCastThickness, bounceAngle, 100f, layerMask));
			_directions.Add(bounceAngle);
		}
	}

	void SetWaypoints() {
		Waypoints = new Vector3[aimHits.Count];
		for(int i = 0; i < aimHits.Count; i++) {
			Waypoints[i] = aimHits[i].centroid;
		}
	}

	GridSlot GetGridSlotCurrentlyAimingAt() {
		Vector2 position;
		// A trigger target takes its slot from the trigger's transform. Otherwise the slot comes
		// from the last waypoint.
		if(IsAimingAtTrigger) {
			position = ColliderAimingAt.transform.position;
		} else {
			position = Waypoints.LastItem();
		}
		position = PuzzleGrid.pg.WorldToLocal(position);
		return GridSlotManager.GetGridSlot(position);
	}

	Vector2 GetSnappedAngle(Vector2 angle) {
		Vector2[] snappedAngles = new Vector2[]{
			new Vector2(-0.485643f, -0.874157f),
			new Vector2(-1, 0),
			new Vector2(-0.485643f, 0.874157f),
			new Vector2(0, 1),
			new Vector2(0.485643f, 0.874157f),
			new Vector2(1, 0),
			new Vector2(0.485643f, -0.874157f)
		};

		// Starting at -1 lets any direction scoring above -1 win. Index 2 is returned only if
		// every dot product is at most -1.
		float closestDot = -1;
		int indexOfClosestDot = 2;
		for(int a = 0; a < snappedAngles.Length; a++) {
			// Scaling `angle` by a positive length does not change which entry scores highest, so
			// the nearest direction by angle wins even if `angle` is not normalized.
			float dot = Vector2.Dot(angle, snappedAngles[a]);
			if(closestDot < dot) {
				closestDot = dot;
				indexOfClosestDot = a;
			}
		}
		return snappedAngles[indexOfClosestDot];
	}
}
