/*
 * Plain serializable data with no behaviour: nearly every tuning value of a driver appears as a
 * pair of public floats ending in Min and Max, and only subTrackChoosedMode and LookAheadConst are
 * single values. Because it is [System.Serializable] with public fields, it is saved inline in
 * whatever component holds it, such as the driverSettings array of IRDSLevelLoadVariables.
 */
using UnityEngine;

/// <summary>
/// One AI skill level: for each driver value a Min/Max range that IRDSPlaceCars.loadAI draws the
/// driver's value from.
/// </summary>
[System.Serializable]
public class DriversSettings
{
	//driving
	public float AggressivenessOnBrakeMin, AggressivenessOnBrakeMax;
	public float speedSteeringFactorMin, speedSteeringFactorMax;
	public float LOOKAHEAD_FACTORMin, LOOKAHEAD_FACTORMax;
	public float CorneringSpeedFactorMin, CorneringSpeedFactorMax;
	public float maxDriftAngleMin, maxDriftAngleMax;
	public float steeringDriftFactorMin, steeringDriftFactorMax;
	public float driftingThrotleFactorMin, driftingThrotleFactorMax;
	public float backToLineIncrementMin, backToLineIncrementMax;
	public float offTrackThrottleMulpilierMin, offTrackThrottleMulpilierMax;
	public float jumpThrottleMulpilierMin, jumpThrottleMulpilierMax;
	public float jumpThrottleTimeMin, jumpThrottleTimeMax;
	public int subTrackChoosedMode;
	public float LookAheadConst;

	//overtaking and avoiding
	public float sideAvoidingFactorMin, sideAvoidingFactorMax;
	public float collisionSideFactorMin, collisionSideFactorMax;
	public float overtakeFactorMin, overtakeFactorMax;
	public float humanErrorMin, humanErrorMax;
	public float overtakeSpeedDiferenceMin, overtakeSpeedDiferenceMax;
	/// <summary>
	/// The doubled suffixes name a value and then a bound: this pair is the range for
	/// overtakeOffsetIncrementMax, and the next line is the range for overtakeOffsetIncrementMin.
	/// </summary>
	public float overtakeOffsetIncrementMaxMin, overtakeOffsetIncrementMaxMax;
	public float overtakeOffsetIncrementMinMin, overtakeOffsetIncrementMinMax;
	public float frontCollDistMin, frontCollDistMax;
	public float backCollDistMin, backCollDistMax;
	public float sideMarginMin, sideMarginMax;
	public float heightMarginMin, heightMarginMax;
	public float LENGTH_MARGINMin, LENGTH_MARGINMax;
	public float SIDE_MARGINMin, SIDE_MARGINMax;

	//gears, pits
	public float shifFactorMin, shifFactorMax;
	public float shiftUpFactorMin, shiftUpFactorMax;
	public float tyrechangePorcentageMin, tyrechangePorcentageMax;
	public float fuelloadPorcentageMin, fuelloadPorcentageMax;
	public float FullAccelMaringMin, FullAccelMaringMax;

	//distance kept to the player
	public float trgtDistFromPlayerMin, trgtDistFromPlayerMax;
	public float trgtDistPlayerThresholdMin, trgtDistPlayerThresholdMax;

	//dynamic AI cornering (DAC)
	public float maxAgressOnBrkDACMin, maxAgressOnBrkDACMax;
	public float minAgressOnBrkDACMin, minAgressOnBrkDACMax;
	public float maxCornerSpdFctrDACMin, maxCornerSpdFctrDACMax;
	public float minCornerSpdFctrDACMin, minCornerSpdFctrDACMax;
}
