-- Schéma de la base Lordaren, appliqué au démarrage du programme.
CREATE TABLE IF NOT EXISTS Applications (
    AppId INTEGER PRIMARY KEY,
    Code  TEXT NOT NULL UNIQUE,
    Nom   TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS Users (
    UsrId           INTEGER PRIMARY KEY,
    Login           TEXT NOT NULL UNIQUE,
    Nom             TEXT NOT NULL,
    Prenom          TEXT NOT NULL,
    Courriel        TEXT NOT NULL,
    PasswordHash    TEXT NOT NULL,
    IsAdministrator INTEGER NOT NULL DEFAULT 0,
    Active          INTEGER NOT NULL DEFAULT 1,
    LastAuthRequest TEXT NULL
);

CREATE TABLE IF NOT EXISTS UserRoles (
    UsrId INTEGER NOT NULL REFERENCES Users (UsrId),
    RolId INTEGER NOT NULL,
    PRIMARY KEY (UsrId, RolId)
);

-- Application et utilisateur de démonstration (mot de passe "Demo!2026", haché par PasswordHasher).
INSERT OR IGNORE INTO Applications (AppId, Code, Nom) VALUES (1, 'DEMO', 'Application de démonstration');
INSERT OR IGNORE INTO Users (UsrId, Login, Nom, Prenom, Courriel, PasswordHash, IsAdministrator, Active)
VALUES (1, 'demo', 'Demo', 'Utilisateur', 'demo@lordaren.local',
        'AQAAAAIAAYagAAAAEKCw9ATf2UzEJk5u9Do+qKZeyem/mGwAVWu5l4HLQamRhmj6VyO5+W1Zg0spLSkLAg==', 1, 1);
INSERT OR IGNORE INTO UserRoles (UsrId, RolId) VALUES (1, 1);
