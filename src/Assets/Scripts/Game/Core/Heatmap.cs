/*
 * Builds a heatmap texture from position samples. Each sample adds a radial weight mask, scaled by
 * its Interval, onto a square grid laid over the expanded bounds. Each cell total is then divided
 * by a clipping value and turned into a colour by GetHeatMapColor, which blends along a blue,
 * green, yellow, red scale.
 */
using UnityEngine;

public class Heatmap : MonoBehaviour {

    private static Color[] heatmapColors = new Color[] { Color.blue, Color.green, new Color (1, 1, 0, 1), Color.red };

    public static Texture2D GenerateHeatMap (PositionSample[] positionSamples, int maskSize, float clipingPercentage, int resolution, Bounds bounds) {
        // The mask reaches maskSize cells on each side of the centre cell, so maskSize 2 gives a
        // 5x5 mask.
        int diameter = maskSize * 2 + 1;

        float[, ] mask = new float[diameter, diameter];

        float maxDistance = new Vector2 (maskSize, 0).magnitude;

        for (int x = -maskSize; x <= maskSize; x++) {
            for (int y = -maskSize; y <= maskSize; y++) {
                float distance = new Vector2 (x, y).magnitude;
                // Weight is maxDistance minus the distance, so it falls linearly from maskSize at
                // the centre to 0 at that radius. With maskSize 2, the centre gets 2, (1,0) gets
                // 1, and (2,2) at 2.83 goes negative and is clamped to 0.
                distance *= -1;
                distance += maxDistance;
                if (distance < 0) distance = 0;
                mask[x + maskSize, y + maskSize] = distance;
            }
        }

        float[] bins = new float[resolution * resolution];
        float maxValue = 0;

        int distributed = 0;

        // Bounds is a struct, so only this local copy grows, by 0.75 on each side.
        bounds.Expand (1.5f);

        for (int i = 0; i < positionSamples.Length; i++) {
            // For example, an expanded x range of 0..10 with resolution 64 maps x=5 to
            // 0.5*63=31.5, which floors to column 31. Positions outside the bounds clamp to column
            // 0 or 63.
            int sampleXGrid = Mathf.FloorToInt (Mathf.Clamp01 (Mathf.InverseLerp (bounds.center.x - bounds.extents.x, bounds.center.x + bounds.extents.x, positionSamples[i].Position.x)) * (resolution - 1));
            int sampleYGrid = Mathf.FloorToInt (Mathf.Clamp01 (Mathf.InverseLerp (bounds.center.y - bounds.extents.y, bounds.center.y + bounds.extents.y, positionSamples[i].Position.y)) * (resolution - 1));

            for (int x = -maskSize; x <= maskSize; x++) {
                int xIndex = sampleXGrid + x;
                if (xIndex >= 0 && xIndex < resolution) {
                    for (int y = -maskSize; y <= maskSize; y++) {
                        int yIndex = sampleYGrid + y;
                        if (yIndex >= 0 && yIndex < resolution) {
                            int binIndex = xIndex + yIndex * resolution;
                            // distributed counts the cells whose total was still zero before this
                            // addition.
                            if (bins[binIndex] == 0) {
                                distributed++;
                            }
                            float value = positionSamples[i].Interval;
                            value *= mask[x + maskSize, y + maskSize];
                            bins[binIndex] += value;
                            // maxValue adds the sample's full Interval once for each in-range mask
                            // cell, whatever that cell's mask weight is.
                            maxValue += positionSamples[i].Interval;
                        }
                    }
                }
            }
        }

        // The clipping value is maxValue averaged over the distributed cells, times
        // 2*clipingPercentage. With no positive samples it falls back to 1. Cells at or above it
        // get the last colour.
        float clipingValue = maxValue > 0 ? (maxValue / (float) distributed) * 2 * clipingPercentage : 1;

        var heatmap = new Texture2D (resolution, resolution);

        for (int x = 0; x < resolution; x++) {
            for (int y = 0; y < resolution; y++) {
                // Bins are stored row by row, with y selecting the row of length resolution.
                float t = bins[x + y * resolution] / clipingValue;
                Mathf.Clamp01 (t);
                var c = GetHeatMapColor (t);
                heatmap.SetPixel (x, y, c);
            }
        }

        // Apply uploads all the SetPixel changes to the texture in one step.
        heatmap.Apply ();

        return heatmap;
    }

    private static Color GetHeatMapColor (float value) {
        // since we have 4 colors, we find the two closest colors to the input plus how far between them we are

        int index0;
        int index1;
        float segmentT = 0;

        if (value <= 0) {
            index0 = index1 = 0;
            // we don't need to set segment t, since it's just the color0
        } else if (value >= 1) {
            index0 = index1 = heatmapColors.Length - 1;
            // we don't need ot set segment t, since it's just the last color
        } else {

            // Three segments lie between the four colours. Value 0.5 becomes 1.5, which gives
            // green to yellow at segmentT 0.5.
            value *= heatmapColors.Length - 1;

            index0 = Mathf.FloorToInt (value);
            index1 = index0 + 1;
            segmentT = value - index0;
        }

        // This is a linear blend from index0 towards index1. When both indices are equal, it
        // returns that colour unchanged.
        return (heatmapColors[index1] - heatmapColors[index0]) * segmentT + heatmapColors[index0];
    }
}
