global using Resurrection;
global using Zombimod;
