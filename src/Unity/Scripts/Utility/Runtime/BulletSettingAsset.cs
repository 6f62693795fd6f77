/*
 * Asset fields for sorting layer, sort order and trail width.
 */
using Quantum;

public class BulletSettingAsset : AssetBase {
    public int SortingLayer;
    public int SortOrder;
    public float TrailWidth;
}
