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

-- Patient NIKs ...001 to ...004 are known to the stand-in; RJ-004's is not; RJ-003's is short;
-- RJ-005 has none.
INSERT OR IGNORE INTO kunjungan (CaseId, PatientNik, PatientName, ActivityClass, Kategori, VisitDate) VALUES
    ('RJ-001', '3201010101900001', 'Budi Santoso', 'POLI-UMUM', 'RJ', '2026-12-01T08:00:00+07:00'),
    ('RJ-002', '3201010101900002', 'Siti Aminah', 'POLI-ANAK', 'RJ', '2026-12-01T09:30:00+07:00'),
    ('RI-001', '3201010101900003', 'Agus Salim', 'RANAP-MAWAR', 'RI', '2026-12-02T10:00:00+07:00'),
    ('IGD-001', '3201010101900004', 'Dewi Lestari', 'IGD', 'IGD', '2026-12-02T23:15:00+07:00'),
    ('RJ-003', '12345', 'Joko Widodo', 'POLI-UMUM', 'RJ', '2026-12-03T08:00:00+07:00'),
    ('RJ-004', '3201019999999999', 'Rina Marlina', 'POLI-UMUM', 'RJ', '2026-12-03T09:00:00+07:00'),
    ('RJ-005', NULL, 'Tanpa NIK', 'POLI-UMUM', 'RJ', '2026-12-03T10:00:00+07:00');

INSERT OR IGNORE INTO riwayat_penyakit (Id, CaseId, ModuleType, Code, Display) VALUES
    (1, 'RJ-001', 'RPS', 'J06.9', 'Acute upper respiratory infection, unspecified'),
    (2, 'RJ-001', 'RPD', 'E11.9', 'Type 2 diabetes mellitus without complications'),
    (3, 'RJ-002', 'RPS', 'A09', 'Diarrhoea and gastroenteritis of presumed infectious origin'),
    (4, 'RI-001', 'RPS', 'I10', 'Essential (primary) hypertension'),
    (5, 'RI-001', 'RPK', 'I10', 'Essential (primary) hypertension'),
    (6, 'IGD-001', 'RPS', 'S52.5', 'Fracture of lower end of radius'),
    (7, 'RJ-004', 'RPS', 'K29.7', 'Gastritis, unspecified');
