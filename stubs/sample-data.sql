-- Sample hospital data for runs and tests. Load after src/Database/schema.sql.
INSERT OR IGNORE INTO users (Id, UserName, Pass, Nik) VALUES
    (1, 'admin', 'admin123', '7209061211900001'),
    (2, 'perawat', 'perawat123', '');
