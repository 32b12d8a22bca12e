-- Base common_apps lue par SqlQuery.Connecting : la table des comptes autorisés et l'utilisateur du programme.
-- Aucune ligne n'est livrée.
CREATE DATABASE IF NOT EXISTS common_apps;

CREATE TABLE IF NOT EXISTS common_apps.serversWhitelist (
    id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    email VARCHAR(255) NOT NULL UNIQUE,
    password VARCHAR(255) NOT NULL,
    haveUniLauncher INT NOT NULL DEFAULT 0,
    uniqueIdKeyUniLauncher VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE USER IF NOT EXISTS 'commonApps'@'%' IDENTIFIED BY 'DATABASE_PASSWORD_PLACEHOLDER';
GRANT SELECT, UPDATE ON common_apps.* TO 'commonApps'@'%';
FLUSH PRIVILEGES;
