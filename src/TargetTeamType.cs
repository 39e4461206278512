// The side an ability targets; the same enum as TeamType (Friends is the invoker's own side).
global using TargetTeamType = TeamType;
