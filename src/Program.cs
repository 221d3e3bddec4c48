// Creates one Game1 and runs it; Run returns once its game loop ends.
new AngryBirdsSeasons.Game1().Run();
