using System;
using UnityEngine;

public enum ObstacleTypes
{
  SingleCone,
  Pillar,
  Barrier
}

public enum NpcCarTypes
{
  Sedan
}

public enum ZoneTypes
{
  Start,
  Pickup,
  DriveThru
}

/// <summary>
/// A placed object's position (horizontal, ground height, vertical), its y rotation and its ground alignment
/// </summary>
[Serializable, MissionRecord]
public struct AbstractTransform
{
  public float PosH;
  public float PosGround;
  public float PosV;
  public int Orientation;
  public Vector2 RotHV;
}

/// <summary>
/// A rectangle on the ground: its centre and its size
/// </summary>
[Serializable, MissionRecord]
public struct Areal
{
  public Vector2 Position;
  public Vector2 Dimension;
}
