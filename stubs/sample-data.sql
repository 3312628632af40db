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

-- The coded items of the eight examination screens.
INSERT OR IGNORE INTO erm_pemeriksaan (Id, CaseId, Module, CreatedDate, CodeSystem, Code, Display) VALUES
    (21, 'RJ-001', 'resumediet', '2026-12-01T08:40:00+07:00', 'http://snomed.info/sct', '160670007', 'Diabetic diet'),
    (22, 'RJ-002', 'resumediet', '2026-12-01T10:05:00+07:00', 'http://snomed.info/sct', '226211001', 'Soft diet'),
    (23, 'RJ-001', 'procedure', '2026-12-01T08:25:00+07:00', 'http://hl7.org/fhir/sid/icd-9-cm', '89.03', 'Interview and evaluation, described as comprehensive'),
    (24, 'RJ-002', 'procedure', '2026-12-01T09:55:00+07:00', 'http://hl7.org/fhir/sid/icd-9-cm', '99.18', 'Injection or infusion of electrolytes'),
    (25, 'RJ-001', 'servicerequest', '2026-12-01T08:15:00+07:00', 'http://loinc.org', '2345-7', 'Glucose [Mass/volume] in Serum or Plasma'),
    (26, 'RJ-002', 'servicerequest', '2026-12-01T09:45:00+07:00', 'http://loinc.org', '58410-2', 'CBC panel - Blood by Automated count'),
    (27, 'RJ-001', 'specimen', '2026-12-01T08:18:00+07:00', 'http://snomed.info/sct', '119297000', 'Blood specimen'),
    (28, 'RJ-002', 'specimen', '2026-12-01T09:48:00+07:00', 'http://snomed.info/sct', '119339001', 'Stool specimen'),
    (29, 'RJ-001', 'diagnosticreport', '2026-12-01T09:00:00+07:00', 'http://loinc.org', '2345-7', 'Glucose [Mass/volume] in Serum or Plasma'),
    (30, 'RJ-002', 'diagnosticreport', '2026-12-01T10:30:00+07:00', 'http://loinc.org', '58410-2', 'CBC panel - Blood by Automated count'),
    (31, 'RJ-001', 'episodeofcares', '2026-12-01T08:00:00+07:00', 'http://terminology.kemkes.go.id/CodeSystem/episodeofcare-type', 'DM', 'Diabetes Mellitus'),
    (32, 'RJ-002', 'episodeofcares', '2026-12-01T09:30:00+07:00', 'http://terminology.kemkes.go.id/CodeSystem/episodeofcare-type', 'MTBS', 'Manajemen Terpadu Balita Sakit'),
    (33, 'RJ-001', 'imagingstudy', '2026-12-01T08:50:00+07:00', 'http://loinc.org', '36643-5', 'XR Chest 2 Views'),
    (34, 'RJ-002', 'imagingstudy', '2026-12-01T10:10:00+07:00', 'http://loinc.org', '24558-9', 'US Abdomen'),
    (35, 'RJ-001', 'immunization', '2026-12-01T08:45:00+07:00', 'http://hl7.org/fhir/sid/cvx', '141', 'Influenza, seasonal, injectable'),
    (36, 'RJ-002', 'immunization', '2026-12-01T10:15:00+07:00', 'http://hl7.org/fhir/sid/cvx', '08', 'Hep B, adolescent or pediatric');

INSERT OR IGNORE INTO obat (Id, CaseId, KfaCode, Name, Quantity, Dosage, DispenseType) VALUES
    (1, 'RJ-001', '93000215', 'Metformin Hydrochloride 500 mg Tablet', 30, '2 x 1 tablet sesudah makan', 'FF'),
    (2, 'RJ-001', '93000142', 'Paracetamol 500 mg Tablet', 10, '3 x 1 tablet bila demam', 'FF'),
    (3, 'RJ-002', '93001234', 'Oralit Serbuk', 6, 'Setiap diare 1 sachet', 'FF'),
    (4, 'RJ-002', '93001370', 'Zinc 20 mg Tablet Dispersibel', 10, '1 x 1 tablet', 'FF'),
    (5, 'RI-001', '93000563', 'Amlodipine 10 mg Tablet', 30, '1 x 1 tablet', 'RF');
