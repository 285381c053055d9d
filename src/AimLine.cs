/*
 * Turns `AimData` into evenly spaced pooled dots. `UpdateAim` runs four steps in order: it builds
 * a polyline with cumulative distances, counts how many dots fit, grows or shrinks the pooled dot
 * list to match, and then places each dot by its distance along the path. `DisableAim` hands every
 * dot to `Shrink` and drops the list, so the next `UpdateAim` starts from an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the dots seen when the player is aiming
/// </summary>
public class AimLine : MonoBehaviour {
    
	List<AimDot> aimDots;
    float length;
    float[] waypointDistances;
    Vector3[] waypointPositions;
    Color color;
    int numberOfDots;
    AimData aimData;

	const float distanceBetweenDots = 0.75f;

	public void SetColor(Color color) {
        this.color = color;
    }

    public void UpdateAim(AimData aimData, Vector3 ammoSlotPos) {
		this.aimData = aimData;
		CalcPositionsDistancesAndLength(ammoSlotPos);
        UpdateNumberOfDots();
        UpdateAimDotsList();
        SetDotsPosition();
    }

    public void DisableAim() {
        if(aimDots == null)
            return;

        for (int i = 0; i < aimDots.Count; i++) {
            aimDots[i].Shrink();
        }

        aimDots = null;
    }

    void CalcPositionsDistancesAndLength(Vector3 ammoSlotPos) {
        // The polyline holds the ammo slot plus at most the first two waypoints. With four
        // waypoints it still has three points, so later bounces are not drawn.
        int waypointsLength = Mathf.Clamp(aimData.Waypoints.Length + 1, 0, 3);
        waypointPositions = new Vector3[waypointsLength];
        waypointPositions[0] = ammoSlotPos;
        for(int i = 1; i < waypointPositions.Length; i++) {
            waypointPositions[i] = aimData.Waypoints[i - 1];
        }

        waypointDistances = new float[waypointPositions.Length];
        waypointDistances[0] = 0;
        length = 0;
        // Distances are cumulative. For example, segments of 3 and 2 give distances [0, 3, 5] and
        // a length of 5.
        for(int i = 1; i < waypointDistances.Length; i++) {
            length += Vector2.Distance(waypointPositions[i - 1], waypointPositions[i]);
            waypointDistances[i] = length;
        }
    }

	void UpdateNumberOfDots() {
        // A length of 5 gives floor(5 / 0.75) = 6 dots.
        numberOfDots = Mathf.FloorToInt(length / distanceBetweenDots);
    }

	void UpdateAimDotsList() {
        if(aimDots == null) {
            aimDots = new List<AimDot>();
        }

        if(numberOfDots == aimDots.Count)
            return;

        if(numberOfDots > aimDots.Count) {
            int numberOfDotsMissing = numberOfDots - aimDots.Count;
			for(int i = 0; i < numberOfDotsMissing; i++) {
                // New dots spawn at this object's position and take the stored color. `SetColor`
                // only affects dots added afterwards.
                AimDot aimDot = PoolManager.pm.RequestFromPool<AimDot>(transform.position);
                aimDot.transform.parent = transform;
                aimDot.SetColor(color);
                aimDots.Add(aimDot);
			}
        } else if(numberOfDots < aimDots.Count) {
            int numberOfExtraDots = aimDots.Count - numberOfDots;
            // Surplus dots are pooled from the front of the list. The loop walks indices downward
            // so `RemoveAt` never shifts an index it has not yet visited.
            for(int i = numberOfExtraDots - 1; i >= 0; i--) {
                PoolManager.pm.PoolObject(aimDots[i]);
                aimDots.RemoveAt(i);
            }
        }
    }

    Vector3 GetDotPosition(float distanceAlongPath, bool shouldPrint) {
        // Finds the first waypoint whose cumulative distance is at least the target, and falls
        // back to the last waypoint otherwise.
        int waypointIndex = waypointDistances.Length - 1;
        for(int i = 0; i < waypointDistances.Length; i++) {
            if(waypointDistances[i] >= distanceAlongPath) {
                waypointIndex = i;
                break;
            }
        }       

        Vector3 fromWaypointPosition = waypointPositions[waypointIndex - 1];
        Vector3 toWaypointPosition = waypointPositions[waypointIndex];

        float remainingDistanceAlongPath = distanceAlongPath - waypointDistances[waypointIndex - 1];
        float totalWaypointDistance = Vector3.Distance(fromWaypointPosition, toWaypointPosition);
        // With distances [0, 3, 5] and a target of 4, the index is 2, leaving 1 of a 2-unit
        // segment, so the dot sits at 0.5 along it.
        float percentAlongPath = remainingDistanceAlongPath / totalWaypointDistance;

        return Vector3.Lerp(fromWaypointPosition, toWaypointPosition, percentAlongPath);
    }

    void SetDotsPosition() {
	    // Each dot lands at remainder + 0.75·(i+1), so the last dot sits exactly at the path's
	    // end. With a length of 5, the dots fall at 1.25, 2.0, …, 5.0.
	    float remainder = length - (numberOfDots * distanceBetweenDots);
        for(int i = 0; i < aimDots.Count; i++) {
            float percentOfDots = (float)(i+1) / numberOfDots;
            float distanceAlongPath = remainder + ((numberOfDots * distanceBetweenDots) * percentOfDots);
            aimDots[i].transform.position = GetDotPosition(distanceAlongPath, false);
            // Resets rotation so dots stay world-aligned whatever the parent's rotation.
            aimDots[i].transform.rotation = Quaternion.identity;
        }
    }
}
