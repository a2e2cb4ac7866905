-- Seed of game_v22.db: SqliteDatabase creates the database from this file on first start.
-- Flags are the text that bool.ToString() writes ('True'/'False').

CREATE TABLE GameSettings (userLevel INTEGER, music TEXT, sfx TEXT, ad_choice TEXT, code_shared TEXT, shopTutorial TEXT, mode_2x TEXT, vibrates TEXT, coins INTEGER, potions INTEGER, multikill INTEGER, replay_coins_divider INTEGER, bonus_unlocks_at_level INTEGER, elixir_fill_time INTEGER, tutorial_world_1 TEXT, tutorial_world_2 TEXT, tutorial_world_3 TEXT);
INSERT INTO GameSettings VALUES (1, 'True', 'True', 'True', 'False', 'False', 'False', 'True', 400, 3, 0, 5, 2, 10, 'False', 'False', 'False');

CREATE TABLE Objectives (key TEXT, completed TEXT, killed INTEGER);
INSERT INTO Objectives VALUES ('Walker', 'False', 0);
INSERT INTO Objectives VALUES ('SpaceShip', 'False', 0);

CREATE TABLE BonusData (last_played TEXT, last_notification TEXT, successive_played_days INTEGER, notification_time_seconds INTEGER, data TEXT, notification_data TEXT);
INSERT INTO BonusData VALUES (NULL, NULL, 0, 10800,
'{"1": [{"Coins": 200, "Potion": 3}, {"Kamikaze Bee": 3, "Drum": 3}, {"Penguin": 3, "Elephant": 3}], "2": [{"Coins": 300, "Potion": 4}, {"Moltov": 3, "Drum": 3}, {"Kamikaze Bee": 4, "Penguin": 3}], "3": [{"Coins": 400, "Potion": 5}, {"Elephant": 3, "Moltov": 3}], "4": [{"Coins": 500, "Potion": 5}, {"Drum": 4, "Penguin": 4}], "5": [{"Coins": 600, "Potion": 6}, {"Kamikaze Bee": 5, "Elephant": 4}]}',
'{"1": [{"Coins": 100, "Potion": 2}], "2": [{"Coins": 150, "Potion": 2}], "3": [{"Coins": 200, "Potion": 3}], "4": [{"Coins": 250, "Potion": 3}], "5": [{"Coins": 300, "Potion": 4}]}');

CREATE TABLE Tutorial (step INTEGER, description TEXT, completed TEXT);
INSERT INTO Tutorial VALUES (1, 'Tap to shoot', 'False');
INSERT INTO Tutorial VALUES (2, 'Drag a weapon onto the enemies', 'False');
INSERT INTO Tutorial VALUES (3, 'Tap to drop it', 'False');
INSERT INTO Tutorial VALUES (4, 'Tap the weapon button', 'False');
INSERT INTO Tutorial VALUES (5, 'Tap the crate to collect', 'False');
INSERT INTO Tutorial VALUES (6, 'Tap to use the potion', 'False');
INSERT INTO Tutorial VALUES (7, 'Pick the next level', 'False');
INSERT INTO Tutorial VALUES (8, 'Tap to go on', 'False');

CREATE TABLE InAppPurchase (isPosion TEXT, cost REAL, quantity INTEGER, android TEXT);
INSERT INTO InAppPurchase VALUES ('False', 0.99, 2500, 'com.mibenix.ragemo.small_coins_pack_1000');
INSERT INTO InAppPurchase VALUES ('False', 2.99, 7500, 'com.mibenix.ragemo.medium_coins_5000');
INSERT INTO InAppPurchase VALUES ('False', 7.99, 25000, 'com.mibenix.ragemo.large.coins.pack');
INSERT INTO InAppPurchase VALUES ('False', 19.99, 75000, 'mega_pack_combo');
INSERT INTO InAppPurchase VALUES ('True', 0.99, 10, 'com.mibenix.ragemo.small.milk.pack');
INSERT INTO InAppPurchase VALUES ('True', 1.99, 25, 'com.mibenix.ragemo.large.medium.pack');
INSERT INTO InAppPurchase VALUES ('True', 5.99, 100, 'com.mibenix.ragemo.large.milk.pack');
INSERT INTO InAppPurchase VALUES ('False', 3.99, 1, 'ultra_pack');

CREATE TABLE Weapons (id INTEGER, name TEXT, counts INTEGER, damage REAL, current_level INTEGER, extra_data TEXT);
INSERT INTO Weapons VALUES (1, 'Shotgun', 1, 10, 1, NULL);
INSERT INTO Weapons VALUES (2, 'Mp5', 0, 6, 1, NULL);
INSERT INTO Weapons VALUES (3, 'M29', 0, 12, 1, NULL);
INSERT INTO Weapons VALUES (4, 'Handgun', 0, 5, 1, NULL);
INSERT INTO Weapons VALUES (5, 'Sniper', 0, 30, 1, NULL);
INSERT INTO Weapons VALUES (6, 'GrenadeLauncher', 0, 25, 1, NULL);
INSERT INTO Weapons VALUES (7, 'Moltov', 3, 5, 1, '{"slow_damage": {"steps": 6, "total_time": 3}}');
INSERT INTO Weapons VALUES (8, 'Kamikaze Bee', 3, 30, 1, '{"radius": {"1": 2.5, "2": 3}}');
INSERT INTO Weapons VALUES (9, 'Penguin', 3, 4, 1, NULL);
INSERT INTO Weapons VALUES (10, 'Elephant', 3, 25, 1, NULL);
INSERT INTO Weapons VALUES (11, 'Drum', 3, 20, 1, '{"radius": {"1": 2.5, "2": 3}, "slow_burn": {"1": 3, "2": 4}, "slow_damage": {"1": 1, "2": 2}}');

CREATE TABLE Levels (id INTEGER, level TEXT, icon TEXT, locked TEXT, cleared TEXT, stars INTEGER);
INSERT INTO Levels VALUES (1, '1', '', 'False', 'False', 0);
INSERT INTO Levels VALUES (2, '2', 'Briefcase,Drum', 'True', 'False', 0);
INSERT INTO Levels VALUES (3, '3', ',Penguin', 'True', 'False', 0);
INSERT INTO Levels VALUES (4, '4', '', 'True', 'False', 0);
INSERT INTO Levels VALUES (5, '5', 'Briefcase,Elephant', 'True', 'False', 0);

-- giveaway: 0 for none, else the 1-based place of the item in EnemyManager's give-away list.
CREATE TABLE LevelEnemies (level INTEGER, wave INTEGER, enemy TEXT, count INTEGER, more_health REAL, giveaway INTEGER, giveaway_count INTEGER, boss TEXT);
INSERT INTO LevelEnemies VALUES (1, 1, 'Walker', 2, 0, 1, 50, 'False');
INSERT INTO LevelEnemies VALUES (1, 2, 'Walker', 1, 0, 4, 1, 'False');
INSERT INTO LevelEnemies VALUES (1, 2, 'StoneHard', 1, 0, 3, 1, 'False');
INSERT INTO LevelEnemies VALUES (1, 3, 'Trump', 1, 0, 0, 0, 'True');
INSERT INTO LevelEnemies VALUES (2, 1, 'Walker', 3, 0, 1, 50, 'False');
INSERT INTO LevelEnemies VALUES (2, 2, 'SpaceShip', 1, 0, 9, 1, 'False');
INSERT INTO LevelEnemies VALUES (2, 3, 'Trump', 1, 20, 0, 0, 'True');
INSERT INTO LevelEnemies VALUES (3, 1, 'Walker', 3, 10, 1, 60, 'False');
INSERT INTO LevelEnemies VALUES (3, 2, 'StoneHard', 2, 10, 2, 20, 'False');
INSERT INTO LevelEnemies VALUES (3, 3, 'SpaceShip', 2, 10, 1, 120, 'True');
INSERT INTO LevelEnemies VALUES (4, 1, 'Walker', 4, 20, 1, 70, 'False');
INSERT INTO LevelEnemies VALUES (4, 2, 'Trump', 1, 20, 0, 0, 'True');
INSERT INTO LevelEnemies VALUES (5, 1, 'Walker', 4, 30, 1, 80, 'False');
INSERT INTO LevelEnemies VALUES (5, 2, 'SpaceShip', 2, 30, 5, 1, 'False');
INSERT INTO LevelEnemies VALUES (5, 3, 'Trump', 2, 30, 0, 0, 'True');

CREATE TABLE NPC (name TEXT, unlocked TEXT);
INSERT INTO NPC VALUES ('Chicken', 'False');
INSERT INTO NPC VALUES ('Beaver', 'False');
INSERT INTO NPC VALUES ('Pig', 'False');
