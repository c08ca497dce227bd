-- The app's own backend: devices with their credits, and the missions they took.
CREATE DATABASE IF NOT EXISTS ZenreLia CHARACTER SET utf8mb4;
USE ZenreLia;

CREATE TABLE IF NOT EXISTS accounts (
  id INT AUTO_INCREMENT PRIMARY KEY,
  DeviceID VARCHAR(100) NOT NULL UNIQUE,
  ip VARCHAR(45),
  isBan INT NOT NULL DEFAULT 0,
  credits INT NOT NULL DEFAULT 0,
  LastLogin DATE NULL,
  MaxDailyAllow INT NOT NULL DEFAULT 50
);

CREATE TABLE IF NOT EXISTS Logs (
  id INT AUTO_INCREMENT PRIMARY KEY,
  offerName VARCHAR(200),
  DeviceID VARCHAR(100) NOT NULL,
  isDone INT NOT NULL DEFAULT 0
);

-- A banned device, to try the ban from the host.
INSERT IGNORE INTO accounts (id, DeviceID, ip, isBan, credits, LastLogin) VALUES (1, 'banned-device', '127.0.0.1', 2, 0, CURRENT_DATE());

CREATE USER IF NOT EXISTS 'ZenreLia'@'localhost' IDENTIFIED BY 'YOUR_DB_PASSWORD';
CREATE USER IF NOT EXISTS 'ZenreLia'@'127.0.0.1' IDENTIFIED BY 'YOUR_DB_PASSWORD';
GRANT ALL PRIVILEGES ON ZenreLia.* TO 'ZenreLia'@'localhost';
GRANT ALL PRIVILEGES ON ZenreLia.* TO 'ZenreLia'@'127.0.0.1';
