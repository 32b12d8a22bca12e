-- Test database and user for the MySQL tests; .ci/run loads it after common_apps.sql.
CREATE DATABASE IF NOT EXISTS libx_test;
CREATE USER IF NOT EXISTS 'libxTest'@'%' IDENTIFIED BY 'libxTest';
GRANT ALL PRIVILEGES ON libx_test.* TO 'libxTest'@'%';
GRANT SELECT, INSERT, DELETE ON common_apps.serversWhitelist TO 'libxTest'@'%';
FLUSH PRIVILEGES;
