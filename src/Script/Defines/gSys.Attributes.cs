using System;

/// <summary>
/// This Property must be flagged as a MissionRecordAttribute source, it will be treated
/// as served mission containers of the gSave system
///
/// Avaliable on>class,struct
/// Inherited
/// </summary>
[AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Struct, Inherited = true, AllowMultiple = false)]
public sealed class MissionRecordAttribute : Attribute
{
    /// <summary>
    /// Marks a class or struct as a mission container; derived types inherit the mark, and it can
    /// be applied only once.
    /// </summary>
    public MissionRecordAttribute()
    {
    }
}


/// <summary>
/// This property must be flagged as a NotSaveable variable to essentially not save to filesys
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class NotSaveableAttribute : Attribute
{
    /// <summary>
    /// Marks a field or property to be left out when saving.
    /// </summary>
    public NotSaveableAttribute()
    {
    }
}
