// The side an ability targets, seen from its invoker; the same enum as TeamType (Same, Self, Other).
global using Team = TeamType;
