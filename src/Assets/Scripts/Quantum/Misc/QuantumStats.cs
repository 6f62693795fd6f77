/*
 * Shared stopwatches that time view updates and simulation, reachable from anywhere.
 */
using System.Diagnostics;

public static class QuantumStats
{
    public static readonly Stopwatch UpdateViewDurationSW = new Stopwatch();
    public static readonly Stopwatch SimulationDurationSW = new Stopwatch();
}
