// The kind of combat server; the same enum as ICombatServer.CombatServerEnum (Public is Prod).
global using NetworkServerType = Torvono.ICombatServer.CombatServerEnum;
