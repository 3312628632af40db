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
-- RJ-005 has none. RJ-006 is left unsent, so its examination records have no Encounter.
INSERT OR IGNORE INTO kunjungan (CaseId, PatientNik, PatientName, ActivityClass, Kategori, VisitDate) VALUES
    ('RJ-001', '3201010101900001', 'Budi Santoso', 'POLI-UMUM', 'RJ', '2026-12-01T08:00:00+07:00'),
    ('RJ-002', '3201010101900002', 'Siti Aminah', 'POLI-ANAK', 'RJ', '2026-12-01T09:30:00+07:00'),
    ('RI-001', '3201010101900003', 'Agus Salim', 'RANAP-MAWAR', 'RI', '2026-12-02T10:00:00+07:00'),
    ('IGD-001', '3201010101900004', 'Dewi Lestari', 'IGD', 'IGD', '2026-12-02T23:15:00+07:00'),
    ('RJ-003', '12345', 'Joko Widodo', 'POLI-UMUM', 'RJ', '2026-12-03T08:00:00+07:00'),
    ('RJ-004', '3201019999999999', 'Rina Marlina', 'POLI-UMUM', 'RJ', '2026-12-03T09:00:00+07:00'),
    ('RJ-005', NULL, 'Tanpa NIK', 'POLI-UMUM', 'RJ', '2026-12-03T10:00:00+07:00'),
    ('RJ-006', '3201010101900001', 'Budi Santoso', 'POLI-UMUM', 'RJ', '2026-12-03T11:00:00+07:00');

INSERT OR IGNORE INTO riwayat_penyakit (Id, CaseId, ModuleType, Code, Display) VALUES
    (1, 'RJ-001', 'RPS', 'J06.9', 'Acute upper respiratory infection, unspecified'),
    (2, 'RJ-001', 'RPD', 'E11.9', 'Type 2 diabetes mellitus without complications'),
    (3, 'RJ-002', 'RPS', 'A09', 'Diarrhoea and gastroenteritis of presumed infectious origin'),
    (4, 'RI-001', 'RPS', 'I10', 'Essential (primary) hypertension'),
    (5, 'RI-001', 'RPK', 'I10', 'Essential (primary) hypertension'),
    (6, 'IGD-001', 'RPS', 'S52.5', 'Fracture of lower end of radius'),
    (7, 'RJ-004', 'RPS', 'K29.7', 'Gastritis, unspecified');

-- Examination records of sent visits, and of RJ-006, whose visit is not sent.
INSERT OR IGNORE INTO erm_pemeriksaan (Id, CaseId, Module, CreatedDate, Alergi, AlergiMakan, AlergiUdara, AlergiObat, TindakLanjut, DiagnosaPrimer, KeluhanUtama) VALUES
    (1, 'RJ-001', 'questionnaire', '2026-12-01T08:10:00+07:00', '01', NULL, NULL, NULL, NULL, NULL, NULL),
    (2, 'RJ-002', 'questionnaire', '2026-12-01T09:40:00+07:00', '00', NULL, NULL, NULL, NULL, NULL, NULL),
    (3, 'RJ-006', 'questionnaire', '2026-12-03T11:10:00+07:00', '00', NULL, NULL, NULL, NULL, NULL, NULL),
    (4, 'RJ-001', 'careplan', '2026-12-01T08:30:00+07:00', NULL, NULL, NULL, NULL, 'Kontrol ulang 1 minggu', NULL, NULL),
    (5, 'RJ-002', 'careplan', '2026-12-01T10:00:00+07:00', NULL, NULL, NULL, NULL, 'Rawat jalan, banyak minum', NULL, NULL),
    (6, 'RJ-006', 'careplan', '2026-12-03T11:30:00+07:00', NULL, NULL, NULL, NULL, 'Kontrol ulang 3 hari', NULL, NULL),
    (7, 'RJ-001', 'alergyintolerance', '2026-12-01T08:10:00+07:00', '01', 'Udang', NULL, 'Amoksisilin', NULL, NULL, NULL),
    (8, 'RJ-002', 'alergyintolerance', '2026-12-01T09:40:00+07:00', '01', NULL, 'Debu', NULL, NULL, NULL, NULL),
    (9, 'RI-001', 'alergyintolerance', '2026-12-02T10:10:00+07:00', '00', NULL, NULL, NULL, NULL, NULL, NULL),
    (10, 'RJ-001', 'clinicalimpression', '2026-12-01T08:20:00+07:00', NULL, NULL, NULL, NULL, NULL, 'J06.9 Infeksi saluran napas atas', 'Batuk pilek 3 hari'),
    (11, 'RJ-002', 'clinicalimpression', '2026-12-01T09:50:00+07:00', NULL, NULL, NULL, NULL, NULL, 'A09 Gastroenteritis', 'Diare sejak kemarin'),
    (12, 'RJ-006', 'clinicalimpression', '2026-12-03T11:20:00+07:00', NULL, NULL, NULL, NULL, NULL, 'K29.7 Gastritis', 'Nyeri ulu hati');
