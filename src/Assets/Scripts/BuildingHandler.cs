/*
 * Declares the tool kinds and joint materials a builder can choose, and the contract for a handler
 * that holds selection and tool state and runs, clears, undoes or restarts a build.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
  public enum ActionType
  {
    Anchor,
    Wheel,
    Roll,
    Rocket,
    Move
  }

  public enum JointMaterial
  {
    Steel,
    Spring
  }

  public interface IBuildingHandler
  {
    GameObject SelectedAnchor { get; set; }

    List<Process> LastProcesses { get; set; }

    JointMaterial JMaterial { get; set; }

    ActionType Action { get; set; }

    void Go();

    void Clear();

    void Undo();

    void DeleteAnchor(GameObject anchor);

    void Restart(bool play = false);
  }
}
