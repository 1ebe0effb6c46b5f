// The tests reach the game's internal classes (its socket messages among them).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
