/*
 * Scene singleton that exposes inspector-assigned debug widgets, two joysticks and three graph
 * plotters, through read-only properties so other code can reach them via the singleton instance.
 */
using UnityEngine;

using IxroNix;


public class DebugUI : SimpleSingletonBehaviour<DebugUI>
{
    [SerializeField] private Joystick debugBullSim;
    public Joystick DebugBullSim { get { return debugBullSim; } }

    [SerializeField] private Joystick debugBullActual;
    public Joystick DebugBullActual { get { return debugBullActual; } }

    [SerializeField] private GraphPlotter angerPlotter;
    public GraphPlotter AngerPlotter { get { return angerPlotter; } }

    [SerializeField] private GraphPlotter sidewaysPlotter;
    public GraphPlotter SidewaysPlotter { get { return sidewaysPlotter; } }

    [SerializeField] private GraphPlotter kickPlotter;
    public GraphPlotter KickPlotter { get { return kickPlotter; } }

    [SerializeField] private Camera debugGizmoCamera;


}
