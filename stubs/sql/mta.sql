-- A role-play game server's database, with the tables and columns the app reads and writes.
CREATE DATABASE IF NOT EXISTS mta CHARACTER SET utf8mb4;
USE mta;

CREATE TABLE IF NOT EXISTS accounts (
  id INT AUTO_INCREMENT PRIMARY KEY,
  username VARCHAR(50) NOT NULL UNIQUE,
  email VARCHAR(100),
  password VARCHAR(64),
  salt VARCHAR(20),
  mtaserial VARCHAR(32),
  credits INT NOT NULL DEFAULT 0,
  lastlogin DATETIME NULL
);

CREATE TABLE IF NOT EXISTS characters (
  id INT AUTO_INCREMENT PRIMARY KEY,
  charactername VARCHAR(50) NOT NULL UNIQUE,
  account INT NOT NULL,
  money BIGINT NOT NULL DEFAULT 0,
  bankmoney BIGINT NOT NULL DEFAULT 0,
  hoursplayed INT NOT NULL DEFAULT 0,
  lastarea VARCHAR(100),
  cked TINYINT NOT NULL DEFAULT 0,
  ck_info VARCHAR(200),
  faction_id INT NOT NULL DEFAULT -1,
  faction_rank INT NOT NULL DEFAULT 0,
  faction_leader TINYINT NOT NULL DEFAULT 0,
  gun_license TINYINT NOT NULL DEFAULT 0,
  gun2_license TINYINT NOT NULL DEFAULT 0,
  maxvehicles INT NOT NULL DEFAULT 5,
  maxinteriors INT NOT NULL DEFAULT 10
);

CREATE TABLE IF NOT EXISTS factions (
  id INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(100) NOT NULL,
  bankbalance BIGINT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS bans (
  id INT AUTO_INCREMENT PRIMARY KEY,
  account INT,
  serial VARCHAR(32),
  reason VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS vehicle_logs (
  id INT AUTO_INCREMENT PRIMARY KEY,
  vehID INT,
  action VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS interior_logs (
  id INT AUTO_INCREMENT PRIMARY KEY,
  intID INT,
  action VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS worlditems (
  id INT AUTO_INCREMENT PRIMARY KEY,
  itemid INT NOT NULL,
  itemvalue VARCHAR(100),
  x FLOAT, y FLOAT, z FLOAT,
  interior INT NOT NULL DEFAULT 0,
  dimension INT NOT NULL DEFAULT 0,
  creator INT
);

INSERT IGNORE INTO accounts (id, username, email, mtaserial, lastlogin) VALUES
  (1, 'sami', 'sami@example.com', 'A1B2C3D4E5F6A7B8C9D0E1F2A3B4C5D6', '2026-12-01 20:15:00'),
  (2, 'noor', 'noor@example.com', 'B2C3D4E5F6A7B8C9D0E1F2A3B4C5D6E7', '2026-12-10 18:40:00'),
  (3, 'khaled', 'khaled@example.com', 'C3D4E5F6A7B8C9D0E1F2A3B4C5D6E7F8', '2026-11-28 22:05:00');
INSERT IGNORE INTO factions (id, name, bankbalance) VALUES (1, 'LSPD', 250000), (2, 'Medics', 90000);
INSERT IGNORE INTO characters (id, charactername, account, money, bankmoney, hoursplayed, lastarea, cked, ck_info, faction_id, faction_leader) VALUES
  (1, 'Sami_Haddad', 1, 1200, 35000, 120, 'Idlewood', 0, NULL, 1, 1),
  (2, 'Omar_Haddad', 1, 300, 5000, 14, 'Ganton', 0, NULL, 2, 0),
  (3, 'Noor_Saleh', 2, 9000, 150000, 310, 'Rodeo', 0, NULL, 1, 0),
  (4, 'Fadi_Nasser', 3, 0, 800, 40, 'Jefferson', 1, 'Shot at the bank robbery', -1, 0);
INSERT IGNORE INTO vehicle_logs (id, vehID, action) VALUES (1, 12, 'bought by Sami_Haddad'), (2, 12, 'locked by Sami_Haddad');
INSERT IGNORE INTO interior_logs (id, intID, action) VALUES (1, 7, 'bought by Noor_Saleh');
INSERT IGNORE INTO worlditems (id, itemid, itemvalue, x, y, z, interior, dimension, creator) VALUES
  (1, 134, '1500', 1480.5, -1740.2, 13.5, 0, 0, 1),
  (2, 134, '75000', 2495.1, -1686.7, 13.3, 3, 12, 3),
  (3, 2, 'phone', 1500, -1700, 13, 0, 0, 2);

CREATE USER IF NOT EXISTS 'mta'@'localhost' IDENTIFIED BY 'mta';
CREATE USER IF NOT EXISTS 'mta'@'127.0.0.1' IDENTIFIED BY 'mta';
GRANT ALL PRIVILEGES ON mta.* TO 'mta'@'localhost';
GRANT ALL PRIVILEGES ON mta.* TO 'mta'@'127.0.0.1';
