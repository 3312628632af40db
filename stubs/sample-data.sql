-- Sample hospital data for runs and tests. Load after src/Database/schema.sql.
INSERT OR IGNORE INTO users (Id, UserName, Pass, Nik) VALUES
    (1, 'admin', 'admin123', '7209061211900001'),
    (2, 'perawat', 'perawat123', '');

-- The credential points at the stand-in (stubs/SatuSehatStub) on this machine.
INSERT OR IGNORE INTO satusehat_credential (Id, OrganizationId, ClientId, ClientSecret, Environment, AuthUrl, BaseUrl) VALUES
    (1, '10000004', 'rsud-client', 'rsud-secret', 'PRODUCTION', 'http://127.0.0.1:5100/oauth2/v1', 'http://127.0.0.1:5100/fhir-r4/v1');

INSERT OR IGNORE INTO ruangan (ActivityClass, Name) VALUES
    ('POLI-UMUM', 'Poli Umum'),
    ('POLI-ANAK', 'Poli Anak'),
    ('RANAP-MAWAR', 'Ruang Rawat Inap Mawar'),
    ('IGD', 'Instalasi Gawat Darurat');
