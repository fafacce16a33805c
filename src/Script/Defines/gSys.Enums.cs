/// <summary>
/// The player cars; the value is the car number (gReg.CheckLock, gReg.AccInfo.Car[], gSys.LoadInfo.Car)
/// </summary>
public enum CarName
{
    Eco,
    Intake,
    Bullet,
    Gem
}

/// <summary>
/// The worlds a mission is played in (Mission.Info.Theme, GamePlayControl.Theme)
/// </summary>
public enum Themes
{
    Valley
}

public enum ScreenSizes
{
    LD = 0,
    MD,
    HD,
    UD
}

/// <summary>
/// Stored as int; Low to High line up with the options of the settings quality row, Fastest until one is stored
/// </summary>
public enum QualityStage
{
    Fastest = -1,
    Low,
    Medium,
    High
}

public enum LevelLogState
{
    Start,
    Fail,
    Success,
    RestartOnPause,
    Cancel,
    RestartOnSuccess,
    RestartOnFail
}

public enum ActionName
{
    Fasche,
    MoreGamesButton,
    AdImage
}
