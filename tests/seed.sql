-- Seed: jedna uverova slozka (IDFOLDER 1) pro testy a pro beh exportu; ID_EXPORTUAF zustava prazdna.
-- Platnost '2000-01-01'..'9999-12-31' = stale platny zaznam, VALIDTO v minulosti = zneplatneny zaznam.
SET sql_mode=ORACLE;

INSERT INTO RM_USER VALUES (1, 'Novák', 'Jan'), (2, 'Svobodová', 'Eva');
INSERT INTO RM_CURRENCY VALUES (1, 'CZK', 'Koruna česká'), (2, 'EUR', 'Euro'), (3, 'USD', 'Americký dolar');
INSERT INTO RM_CURRENCYRATE VALUES (1, 1, 1, '2000-01-01', '9999-12-31'), (2, 2, 25, '2000-01-01', '2023-12-31 23:59:59'), (3, 2, 24.5, '2024-01-01', '9999-12-31'), (4, 3, 22.5, '2000-01-01', '9999-12-31');
INSERT INTO RM_BANK VALUES (1, '0800', 'Česká spořitelna', '2000-01-01', '9999-12-31');
INSERT INTO RM_COUNTRY VALUES (1, 'CZ', 'Česká republika', '2000-01-01', '9999-12-31');
INSERT INTO RM_FORMAT VALUES (1, 'DATE', 'Datum krátké', '^\\d{1,2}\\.\\d{1,2}\\.\\d{4}$', 'd.M.yyyy');

INSERT INTO RM_LISTGROUP VALUES (1, 'C_TC_PRODUCT'), (2, 'C_TC_LIMITTREE'), (3, 'C_TC_LENDINGPOLICY'), (4, 'C_TC_COMMITED'), (5, 'C_LAW'), (6, 'C_LANG'), (7, 'MIDAS_TS'),
  (8, 'CURRENCY'), (9, 'C_TC_VARIABLE'), (10, 'C_TC_PURPOSE'), (11, 'C_TC_LPDEVIATION'), (12, 'C_TC_COLLTYPE'), (13, 'C_TC_COVENANT'), (14, 'C_TC_COVOPERATOR'),
  (15, 'C_TC_COVUNIT'), (16, 'C_TC_COVFREQ'), (17, 'C_TC_SUPERGROUP'), (18, 'C_TC_YESNO'), (19, 'C_USDOCTYPE'), (20, 'C_ES_DEPT'), (21, 'C_TC_REPAY'), (22, 'C_TC_RETYPE');
INSERT INTO RM_LIST VALUES
  (101, 1, 'C_TC_P_FX', 'Derivátové obchody', 'FX/Derivative deals', NULL, '2000-01-01', '9999-12-31'),
  (102, 1, 'C_TC_P_FRAME', 'Rámcový úvěr', 'Frame facility', NULL, '2000-01-01', '9999-12-31'),
  (103, 1, 'C_TC_P_OD', 'Kontokorent', 'Overdraft', NULL, '2000-01-01', '9999-12-31'),
  (104, 1, 'C_TC_P_BG', 'Bankovní záruka', 'Bank guarantee', NULL, '2000-01-01', '9999-12-31'),
  (105, 1, 'C_TC_P_OLD', 'Zrušený produkt', 'Cancelled product', NULL, '2000-01-01', '2020-12-31'),
  (106, 1, 'C_TC_P_LEAS', 'Leasing', 'Leasing', NULL, '2000-01-01', '9999-12-31'),
  (111, 2, 'C_TC_LT_FX', 'FX/Derivatives', 'FX/Derivatives', NULL, '2000-01-01', '9999-12-31'),
  (112, 2, 'C_TC_LT_LOAN', 'Úvěry', 'Loans', NULL, '2000-01-01', '9999-12-31'),
  (121, 3, 'C_TC_LP_STD', 'Standardní', 'Standard', NULL, '2000-01-01', '9999-12-31'),
  (131, 4, 'C_TC_COM_Y', 'Závazný', 'Committed', NULL, '2000-01-01', '9999-12-31'),
  (132, 4, 'C_TC_COM_N', 'Nezávazný', 'Uncommitted', NULL, '2000-01-01', '9999-12-31'),
  (141, 5, 'C_LAW_CZ', 'České', 'Czech', NULL, '2000-01-01', '9999-12-31'),
  (151, 6, 'C_LANG_CZ', 'čeština', 'Czech', NULL, '2000-01-01', '9999-12-31'),
  (161, 7, 'MIDAS', 'Midas', 'Midas', NULL, '2000-01-01', '9999-12-31'),
  (171, 8, 'CZK', 'Koruna česká', 'Czech crown', NULL, '2000-01-01', '9999-12-31'),
  (181, 9, 'C_TC_VAR1', 'Pevná', 'Fixed', NULL, '2000-01-01', '9999-12-31'),
  (182, 9, 'C_TC_VAR2', 'Pohyblivá', 'Floating', NULL, '2000-01-01', '9999-12-31'),
  (191, 10, 'C_TC_PU_WC', 'Provozní financování', 'Working capital', NULL, '2000-01-01', '9999-12-31'),
  (192, 10, 'C_TC_PURPOSE_09', 'Refinancování', 'Refinancing', NULL, '2000-01-01', '9999-12-31'),
  (201, 11, 'C_TC_DEV_LTV', 'Překročení LTV', 'LTV exceeded', NULL, '2000-01-01', '9999-12-31'),
  (211, 12, 'C_TC_CT_RE', 'Zástava nemovitosti', 'Real estate pledge', NULL, '2000-01-01', '9999-12-31'),
  (212, 12, 'C_TC_CT_GUAR', 'Ručení', 'Guarantee', NULL, '2000-01-01', '9999-12-31'),
  (221, 13, 'C_TC_COV_DSCR', 'Krytí dluhové služby', 'Debt service coverage', NULL, '2000-01-01', '9999-12-31'),
  (222, 13, 'C_TC_COV_EQ', 'Vlastní kapitál', 'Equity ratio', NULL, '2000-01-01', '9999-12-31'),
  (231, 14, 'C_TC_OP_GE', 'Větší nebo rovno', 'Greater or equal', '>=', '2000-01-01', '9999-12-31'),
  (232, 14, 'C_TC_OP_LE', 'Menší nebo rovno', 'Less or equal', '<=', '2000-01-01', '9999-12-31'),
  (241, 15, 'C_TC_CU1', 'Poměr', 'Ratio', NULL, '2000-01-01', '9999-12-31'),
  (242, 15, 'C_TC_CU3', 'Procento', 'Percent', NULL, '2000-01-01', '9999-12-31'),
  (251, 16, 'C_TC_CF5', 'Ročně', 'Yearly', NULL, '2000-01-01', '9999-12-31'),
  (261, 17, 'C_TC_2', 'Lhůty', 'Times', NULL, '2000-01-01', '9999-12-31'),
  (262, 17, 'C_TC_3', 'Právo a jazyk', 'Law and language', NULL, '2000-01-01', '9999-12-31'),
  (263, 17, 'C_TC_5', 'Ostatní podmínky', 'Other conditions', NULL, '2000-01-01', '9999-12-31'),
  (271, 18, 'Y', 'Ano', 'Yes', NULL, '2000-01-01', '9999-12-31'),
  (272, 18, 'N', 'Ne', 'No', NULL, '2000-01-01', '9999-12-31'),
  (281, 19, 'C_USD_MAIN', 'Hlavní dokument', 'Main document', NULL, '2000-01-01', '9999-12-31'),
  (291, 20, 'C_ES_D1', 'Korporátní bankovnictví', 'Corporate banking', NULL, '2000-01-01', '9999-12-31'),
  (301, 21, 'C_TC_RP_M', 'Měsíčně', 'Monthly', NULL, '2000-01-01', '9999-12-31'),
  (311, 22, 'C_TC_RE_HALL', 'Výrobní hala', 'Production hall', NULL, '2000-01-01', '9999-12-31');

INSERT INTO RM_PARTNER VALUES
  (1, 1, NULL, 'P001', 'Alfa Stroj a.s.', NULL, NULL, '12345678', NULL),
  (2, 2, NULL, 'P002', NULL, 'Dvořák', 'Petr', NULL, '7001011234'),
  (3, 1, NULL, 'P003', 'Beta Invest s.r.o.', NULL, NULL, '87654321', NULL),
  (4, 4, 2, 'P004', 'Jana Malá - Pekařství', 'Malá', 'Jana', '11223344', '8055051234');

-- Slozka, analyza (slozka 2), schvalovaci procesy: 1 schvaleny, 2 neschvaleny
INSERT INTO RM_FOLDER VALUES (1, 'UF-2024-0001'), (2, 'AN-2024-0010');
INSERT INTO RM_FOLDERSTATE VALUES (1, 2, 3, 2, '2024-02-01', '9999-12-31');
INSERT INTO RM_APPROVALPROCEDURE VALUES (1, 1, '2024-01-15', '2024-03-01', 2, 'Schválení', '2024-03-01', 'Y'), (2, 1, '2024-04-01', NULL, NULL, 'Posouzení', NULL, 'N');
INSERT INTO RM_DOCUMENTTYPE VALUES (1, 'C_OLI/001'), (2, 'C_EXEC/001'), (3, 'C_PROF/001'), (4, 'C_CRCH/001'), (5, 'C_CRSS/001'), (6, 'C_HTR/001'), (7, 'C_ANAL/001'), (8, 'C_FORB/001');
INSERT INTO RM_DOCUMENTSTATETYPE VALUES (1, 'ACTIVE'), (2, 'CANCELED');
INSERT INTO RM_DOCUMENT VALUES (1, 1, 1, 'Přečerpání sublimitů schváleno do 30.6.2024.'), (2, 2, 1, NULL), (3, 3, 1, NULL), (4, 4, 1, NULL), (5, 5, 1, NULL), (6, 6, 1, NULL), (7, 7, 1, NULL), (8, 1, 2, NULL), (9, 8, 1, NULL);
INSERT INTO RM_DOCINFOLDER VALUES (1, 1, 1), (2, 1, 2), (3, 1, 3), (4, 1, 4), (5, 1, 5), (6, 1, 6), (7, 1, 7), (8, 1, 8), (9, 1, 9), (10, 2, 7);
INSERT INTO ID_APPROVEDDOCUMENT VALUES (1, 1, 1, 1, 1), (2, 1, 1, 2, 2), (3, 1, 1, 3, 3), (4, 1, 1, 4, 4), (5, 1, 1, 5, 5), (6, 1, 1, 6, 6), (7, 1, 1, 7, 7), (8, 1, 1, 8, 9), (9, 2, 1, 7, 7);

-- Polozky: 1 limit FX/Derivatives, 2 ramcovy limit se sublimity, 3 limit produktu mimo TORTELIX (kategorie 6), 4 zruseny limit, 5 track record
INSERT INTO RM_DOCUMENTITEMTYPE VALUES (1, 'C_LIM'), (2, 'C_NWULIM'), (3, 'C_HTR');
INSERT INTO RM_DOCUMENTITEMSTATETYPE VALUES (1, 'ACTIVE'), (4, 'CANCELED');
INSERT INTO RM_DOCUMENTITEM VALUES (1, 1, 1, 1, 1, 'L1'), (2, 1, 1, 1, 2, 'L2'), (3, 1, 1, 1, 3, 'L3'), (4, 1, 1, 4, 4, 'L4'), (5, 6, 3, 1, 1, 'TR1'), (6, 6, 3, 4, 2, 'TR2');
INSERT INTO RM_DOCITEMPARTNER VALUES (1, 5, 1, '2000-01-01', '9999-12-31'), (2, 5, 2, '2000-01-01', '9999-12-31');
INSERT INTO RM_DOCUMENTITEMEX VALUES (1, 1), (5, 1);

INSERT INTO ID_CORPLIMITPROPERTY (IDDOCUMENTITEM, LIMITNAME, IDPRODUCT, IDLIMITCURRENCY, IDLIMITTREE, IDLENDINGPOLICY, IDCOMMITED, IDLAW, IDLANGUAGE, IDBANKSYSTEM, IDVARIABLE, VARIABLEDESCR,
  PROCESSINGFEE, IDPROCFEECURRENCY, PROCFEEDESCR, COMMITEMENTFEE, ADMINISTRATIONFEE, IDADMINFEECURRENCY, ADMINFEEDESCR, IDCREDITPURPOSE, PURPOSE) VALUES
  (1, 'Derivátový limit', 101, 1, 111, 121, 131, 141, 151, 161, 181, NULL, '10000', 171, 'jednorázově', 'None', '500', 171, 'měsíčně', 191, 'Zajištění kurzového rizika'),
  (2, 'Rámcový úvěr', 102, 1, 112, 121, 131, 141, 151, 161, 182, 'PRIBOR 3M + 1,5 %', '0.5', 171, NULL, '0.25', 'Není', NULL, NULL, 192, 'Financování provozu'),
  (3, 'Leasing', 106, 1, 112, 121, 131, 141, 151, 161, 181, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
  (4, 'Zrušený limit', 101, 1, 111, 121, 131, 141, 151, 161, 181, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO ID_PRODUCTCATEGORYTYPE VALUES (1, 'FRAME'), (6, 'NOTTORTELIX');
INSERT INTO ID_PRODUCTCATEGORY VALUES (1, 102, 1, '2000-01-01', '9999-12-31'), (2, 106, 6, '2000-01-01', '9999-12-31');
INSERT INTO ID_PRODUCTSUBST VALUES (1, 101, 102, 1, '2000-01-01', '9999-12-31');
INSERT INTO ID_LPDEVIATION VALUES (1, 2, 201, 'LTV 85 %', 'Silný cash flow', '2000-01-01', '9999-12-31');

INSERT INTO ID_PROPERTY VALUES (1, 'LIMITSECTION'), (2, 'BOOKING_NEW'), (3, 'BOOKING_NEWEUR'), (4, 'BOOKING_OUTSTANDEUR'), (5, 'BOOKING_EXISTINGEUR'), (6, 'BOOKING_CHANGEEUR'),
  (7, 'FACE_NEW'), (8, 'FACE_NEWEUR'), (9, 'FACE_OUTSTANDEUR'), (10, 'FACE_EXISTINGEUR'), (11, 'FACE_CHANGEEUR'), (12, 'ANALYSISPROCESS'),
  (20, 'ES_LIMAPP'), (21, 'ES_LIMREV'), (22, 'ES_IDDEPT'), (23, 'ES_SYNOPS'), (24, 'ES_MANSTR'), (25, 'ES_COLRAT'), (26, 'ES_PORTFI'), (27, 'FB_REASON'), (28, 'FB_MEASURE');
INSERT INTO ID_VALUE (IDVALUE, IDPROPERTY, IDFOLDER, IDDOCUMENT, IDDOCUMENTITEM, NUMERICVALUE, STRINGVALUE, BOOLEANVALUE, TEXTVALUE, VALIDFROM, VALIDTO) VALUES
  (1, 1, NULL, 1, 1, NULL, 'TORTELIX', NULL, NULL, '2000-01-01', '9999-12-31'),
  (2, 1, NULL, 1, 1, NULL, 'RLCZ', NULL, NULL, '2000-01-01', '2020-12-31'),
  (3, 2, NULL, 1, 1, 5000000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (4, 3, NULL, 1, 1, 204082, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (5, 7, NULL, 1, 1, 5000000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (6, 1, NULL, 1, 2, NULL, 'TORTELIX', NULL, NULL, '2000-01-01', '9999-12-31'),
  (7, 2, NULL, 1, 2, 30000000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (8, 3, NULL, 1, 2, 1224490, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (9, 4, NULL, 1, 2, 600000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (10, 5, NULL, 1, 2, 1000000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (11, 6, NULL, 1, 2, 224490, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (12, 7, NULL, 1, 2, 30000000, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (13, 1, NULL, 1, 3, NULL, 'TORTELIX', NULL, NULL, '2000-01-01', '9999-12-31'),
  (14, 1, NULL, 1, 4, NULL, 'TORTELIX', NULL, NULL, '2000-01-01', '9999-12-31'),
  (15, 12, 2, NULL, NULL, NULL, 'CORPORATE', NULL, NULL, '2000-01-01', '9999-12-31'),
  (20, 20, NULL, 2, NULL, NULL, NULL, 'Y', NULL, '2000-01-01', '9999-12-31'),
  (21, 21, NULL, 2, NULL, NULL, NULL, 'N', NULL, '2000-01-01', '9999-12-31'),
  (22, 22, NULL, 2, NULL, 291, NULL, NULL, NULL, '2000-01-01', '9999-12-31'),
  (23, 23, NULL, 2, NULL, NULL, NULL, NULL, 'Klient žádá o navýšení rámce.', '2000-01-01', '9999-12-31'),
  (24, 24, NULL, 2, NULL, NULL, NULL, NULL, 'Rozšíření výroby v Brně.', '2000-01-01', '9999-12-31'),
  (25, 25, NULL, 2, NULL, NULL, NULL, NULL, 'Zajištění nemovitostí je dostatečné.', '2000-01-01', '9999-12-31'),
  (26, 26, NULL, 2, NULL, NULL, NULL, NULL, 'Portfolio bez prodlení.', '2000-01-01', '9999-12-31'),
  -- forbearance slozky (dokument 9, C_FORB/001)
  (27, 27, NULL, 9, NULL, NULL, NULL, NULL, 'Dočasný výpadek tržeb po ztrátě odběratele.', '2000-01-01', '9999-12-31'),
  (28, 28, NULL, 9, NULL, NULL, NULL, NULL, 'Odklad splátek jistiny o 6 měsíců.', '2000-01-01', '9999-12-31');

-- Sublimity ramce (3 = zneplatneny) a partneri (typ 1 = cerpajici DRAW, 2 = necerpajici spoludluznik SIGN)
INSERT INTO ID_CORPSUBLIMIT VALUES
  (1, 2, 1, 103, 'Kontokorent', 'P1', 1, '2000-01-01', '9999-12-31', 10000000, 8000000, 5000000, 'SL-1', '31.12.2026', '30.6.2026', 7500000.75, 2500000.5),
  (2, 2, 2, 104, 'Záruky', 'P2', 2, '2000-01-01', '9999-12-31', 200000, 150000, 100000, 'SL-2', '31.12.2027', '30.6.2027', 4900000, 0),
  (3, 2, 3, 103, 'Starý kontokorent', 'P3', 1, '2000-01-01', '2020-12-31', 1000000, 0, 0, 'SL-3', NULL, NULL, 0, 0);
INSERT INTO ID_CORPLIMITPARTNERRELTYPE VALUES (1, 'DRAW'), (2, 'SIGN');
INSERT INTO ID_CORPLIMITPARTNERREL VALUES
  (1, 1, 1, 1, NULL, '2000-01-01', '9999-12-31'),
  (2, 1, 2, 1, NULL, '2000-01-01', '9999-12-31'),
  (3, 1, 3, 2, NULL, '2000-01-01', '9999-12-31'),
  (4, 1, 4, 1, NULL, '2000-01-01', '2020-12-31'),
  (5, 2, 1, 1, NULL, '2000-01-01', '9999-12-31'),
  (6, 2, 1, 1, 1, '2000-01-01', '9999-12-31'),
  (7, 2, 4, 2, NULL, '2000-01-01', '9999-12-31'),
  (8, 3, 1, 1, NULL, '2000-01-01', '9999-12-31');
INSERT INTO ID_LMGROUP VALUES (1, 1, 1);
INSERT INTO ID_LMGROUPMEMBER VALUES (1, 1, 1, 'N'), (2, 1, 3, 'N'), (3, 1, 2, 'Y');

-- Skupiny atributu: 1 lhuty (limit 1), 2 pravo a jazyk (ramec, vazba na sublimit 1), 3 ostatni podminky (ramec)
INSERT INTO ID_LIMATTRGROUPTYPE VALUES (1, 'C_TC_2001', 'Lhůty', 'Times', 1, 261), (2, 'C_TC_3005', 'Právo a jazyk', 'Law and language', 2, 262), (3, 'C_TC_5011', 'Ostatní podmínky', 'Other conditions', 3, 263);
INSERT INTO ID_CORPLIMITATTRGROUP VALUES (1, 1, 1, '2024-01-10', '2000-01-01', '9999-12-31'), (2, 2, 2, '2024-01-11', '2000-01-01', '9999-12-31'), (3, 3, 2, '2024-01-12', '2000-01-01', '9999-12-31');
INSERT INTO ID_ATTRGROUPPARTNERREL VALUES (1, 1, 1, NULL, 1, '2000-01-01', '9999-12-31'), (2, 2, 1, 1, 2, '2000-01-01', '9999-12-31'), (3, 3, 1, NULL, 2, '2000-01-01', '9999-12-31');
INSERT INTO ID_LIMATTRIBUTETYPE VALUES
  (1, 1, 'C_TC_A_AVAIL', 'Doba čerpání', 'Availability period', 'STRING', NULL, 100, NULL, 1, 'N', '2000-01-01', '9999-12-31'),
  (2, 1, 'C_TC_A_REPAY', 'Splácení', 'Repayment', 'LIST', 'C_TC_REPAY', NULL, NULL, 2, 'N', '2000-01-01', '9999-12-31'),
  (3, 2, 'C_TC_A_FOREIGN', 'Cizí právo', 'Foreign law', 'LIST', 'C_TC_YESNO', NULL, NULL, 1, 'N', '2000-01-01', '9999-12-31'),
  (4, 2, 'C_TC_A_LAWTEXT', 'Rozhodné právo', 'Governing law', 'STRING', NULL, 200, NULL, 2, 'N', '2000-01-01', '9999-12-31'),
  (5, 1, 'C_TC_A_OLD', 'Zastaralý atribut', 'Obsolete attribute', 'STRING', NULL, 100, NULL, 3, 'Y', '2000-01-01', '9999-12-31'),
  (6, 3, 'C_TC_A_OTHER', 'Podmínka', 'Condition', 'STRING', NULL, 400, NULL, 1, 'N', '2000-01-01', '9999-12-31');
INSERT INTO ID_CORPLIMITATTRIBUTE VALUES
  (1, 1, 1, NULL, '12 měsíců', '2000-01-01', '9999-12-31'),
  (2, 1, 2, 301, '301', '2000-01-01', '9999-12-31'),
  (3, 2, 3, 272, '272', '2000-01-01', '9999-12-31'),
  (4, 2, 4, NULL, 'Anglické právo', '2000-01-01', '9999-12-31'),
  (5, 1, 5, NULL, 'stará hodnota', '2000-01-01', '9999-12-31'),
  (6, 3, 6, NULL, 'Pojištění majetku vinkulované ve prospěch banky', '2000-01-01', '9999-12-31');
-- atribut 4 (rozhodne pravo) je videt jen pri cizim pravu = Ano
INSERT INTO ID_LIMITATTRIBUTECOND VALUES (1, 3, 4, 271, '2000-01-01', '9999-12-31');

-- Zajisteni: 1 nemovitost (ramec pres sublimit 1 a limit 1), 2 ruceni (ramec), 3 sklad bez banky, meny a typu (vazba na limit 1 zrusena); ovladaci prvky typu nemovitost, pojistitel jen pri pojisteni
INSERT INTO ID_KZTYPECODE VALUES ('KZ01', 'Zástava nemovitosti'), ('KZ05', 'Ručitelské prohlášení');
INSERT INTO ID_CORPLIMITCOLLATERAL VALUES
  (1, 211, 'Výrobní hala Brno', 'KZ01', 1, 1, 1, 1, 'CZ', 15000000, '2024-01-05', 'Y', 'Kooperativa', 311, '2024-01-05', '2000-01-01', '9999-12-31'),
  (2, 212, 'Ručení Beta Invest', 'KZ05', 2, 3, NULL, 1, 'CZ', 5000000, NULL, 'N', NULL, NULL, '2024-01-06', '2000-01-01', '9999-12-31'),
  (3, 211, 'Sklad Ostrava', 'KZ01', 3, NULL, NULL, NULL, NULL, 8000000, NULL, 'N', NULL, NULL, '2019-01-05', '2000-01-01', '9999-12-31');
INSERT INTO ID_CORPLIMITCOLLATERALREL VALUES (1, 1, 2, 1, '2000-01-01', '9999-12-31'), (2, 2, 2, NULL, '2000-01-01', '9999-12-31'), (3, 1, 1, NULL, '2000-01-01', '9999-12-31'),
  (4, 3, 1, NULL, '2000-01-01', '2020-12-31');
INSERT INTO ID_CORPCOLLATTRCONTROL VALUES
  (1, 211, 'VALUE', 'NUMBER', 'Value', 'Hodnota', 'Value', NULL, 1, '2000-01-01', '9999-12-31'),
  (2, 211, 'IDCURRENCY', 'IDCURRENCY', 'Currency', 'Měna', 'Currency', NULL, 2, '2000-01-01', '9999-12-31'),
  (3, 211, 'INSURED', 'YESNO', 'Insured', 'Pojištěno', 'Insured', NULL, 3, '2000-01-01', '9999-12-31'),
  (4, 211, 'INSURER', 'STRING', 'Insurer', 'Pojistitel', 'Insurer', NULL, 4, '2000-01-01', '9999-12-31'),
  (5, 211, 'IDREALESTATETYPE', 'IDLIST', 'NemType', 'Typ nemovitosti', 'Real estate type', 'C_TC_RETYPE', 5, '2000-01-01', '9999-12-31'),
  (6, 211, 'IDBANK', 'IDBANK', 'Bank', 'Banka', 'Bank', NULL, 6, '2000-01-01', '9999-12-31'),
  (7, 211, 'COUNTRY', 'COUNTRY', 'Country', 'Země', 'Country', NULL, 7, '2000-01-01', '9999-12-31'),
  (8, 211, 'VALUEDATE', 'DATE', 'ValueDate', 'Datum ocenění', 'Valuation date', NULL, 8, '2000-01-01', '9999-12-31'),
  (9, 211, 'IDOWNER', 'SUBJECT', 'Owner', 'Vlastník', 'Owner', NULL, 9, '2000-01-01', '9999-12-31'),
  (10, 212, 'IDOWNER', 'SUBJECT', 'Guarantor', 'Ručitel', 'Guarantor', NULL, 1, '2000-01-01', '9999-12-31'),
  (11, 212, 'VALUE', 'NUMBER', 'Value', 'Částka ručení', 'Guaranteed amount', NULL, 2, '2000-01-01', '9999-12-31');
INSERT INTO ID_COLLATTRIBUTECOND VALUES (1, 3, 4, '1', '2000-01-01', '9999-12-31');

-- Kovenanty limitu 1: 1 ulozeny u partnera, 2 neulozeny
INSERT INTO ID_CORPLIMITCOVENANT VALUES (1, 221, '2000-01-01', '9999-12-31'), (2, 222, '2000-01-01', '9999-12-31');
INSERT INTO ID_COVENANTPARTNERREL VALUES (1, 1, 1, 1, '2000-01-01', '9999-12-31'), (2, 2, 1, 1, '2000-01-01', '9999-12-31');
INSERT INTO ID_CORPLIMITPARTNERCOVENANT VALUES (1, 1, 1, 'DSCR', 231, '1.2', 241, NULL, 'Dle auditované závěrky', 251, '2024-06-30', 'do 30.6. následujícího roku', 'DSCR');

-- Posuny (IDSHIFTTYPE 1 = velky posun, IDSHIFTRELTYPE 11 = pridano, 12 = odebrano)
INSERT INTO ID_SHIFTRELATION VALUES
  (1, 'ID_CORPSUBLIMIT', 2, 1, 11, '2000-01-01', '9999-12-31'),
  (2, 'ID_CORPLIMITATTRGROUP', 1, 1, 11, '2000-01-01', '9999-12-31'),
  (3, 'ID_ATTRGROUPPARTNERREL', 2, 1, 11, '2000-01-01', '9999-12-31'),
  (4, 'ID_CORPLIMITCOLLATERAL', 2, 1, 11, '2000-01-01', '9999-12-31'),
  (5, 'ID_CORPLIMITCOLLATERALREL', 3, 1, 12, '2000-01-01', '9999-12-31'),
  (6, 'ID_COVENANTPARTNERREL', 2, 1, 11, '2000-01-01', '9999-12-31'),
  (7, 'ID_CORPSUBLIMIT', 1, 1, 11, '2000-01-01', '2020-12-31'),
  (8, 'ID_CORPLIMITCOLLATERALREL', 4, 1, 12, '2000-01-01', '9999-12-31'),
  (9, 'ID_CORPSUBLIMIT', 3, 1, 12, '2000-01-01', '9999-12-31');
INSERT INTO ID_SHIFTPROPERTY VALUES
  (1, 'ID_CORPSUBLIMIT', 'NEW', 1, 1, 9000000, NULL, NULL, '2000-01-01', '9999-12-31'),
  (2, 'ID_CORPSUBLIMIT', 'IDCURRENCY', 1, 1, 2, NULL, NULL, '2000-01-01', '9999-12-31'),
  (3, 'ID_CORPLIMITPROPERTY', 'IDLIMITTREE', 1, 1, 112, NULL, NULL, '2000-01-01', '9999-12-31'),
  (4, 'ID_CORPLIMITPROPERTY', 'VARIABLEDESCR', 2, 1, NULL, 'PRIBOR 1M + 2 %', NULL, '2000-01-01', '9999-12-31'),
  (5, 'ID_CORPLIMITCOLLATERAL', 'VALUE', 1, 1, 14000000, NULL, NULL, '2000-01-01', '9999-12-31'),
  (6, 'ID_CORPLIMITPARTNERCOVENANT', 'IDOPERATOR', 1, 1, 232, NULL, NULL, '2000-01-01', '9999-12-31'),
  (7, 'ID_CORPLIMITPARTNERCOVENANT', 'CHECKDATE', 1, 1, NULL, NULL, '2023-06-30', '2000-01-01', '9999-12-31'),
  (8, 'ID_CORPLIMITPROPERTY', 'IDBANKSYSTEM', 1, 1, 161, NULL, NULL, '2000-01-01', '2020-12-31'),
  (9, 'ID_CORPLIMITPROPERTY', 'IDCOMMITED', 2, 1, 132, NULL, NULL, '2000-01-01', '9999-12-31'),
  (10, 'ID_CORPLIMITCOLLATERAL', 'IDREALESTATETYPE', 1, 1, NULL, NULL, NULL, '2000-01-01', '9999-12-31');
INSERT INTO ID_SHIFTATTRIBUTE VALUES (1, 1, 1, NULL, '6 měsíců', '2000-01-01', '9999-12-31'), (2, 3, 1, 271, '271', '2000-01-01', '9999-12-31');
INSERT INTO ID_SHIFTLIMPARTNER VALUES (1, 1, 4, 1, 12, '2000-01-01', '9999-12-31'), (2, 1, 2, 1, 11, '2000-01-01', '9999-12-31');

-- Registr precerpani: prekroceni limitu 1, sublimitu 1 a 2, a spolecne prekroceni 1 (limit 1 + sublimit 2); cerpani partnera 1 a skupiny partneru 2+3
INSERT INTO ID_OVERLIMIT VALUES (1, 1, '2000-01-01', '9999-12-31');
INSERT INTO ID_OVERITEMINLIMIT VALUES (1, 1, 1, NULL), (2, 1, NULL, 2);
INSERT INTO ID_OVERDRAWING VALUES (1, 1, 1, 12000000, '2000-01-01', '9999-12-31'), (2, 1, NULL, NULL, '2000-01-01', '9999-12-31'), (3, 1, 3, 100, '2000-01-01', '2020-12-31');
INSERT INTO ID_OVERDRAWINGROUP VALUES (1, 2, 2), (2, 2, 3);
INSERT INTO ID_OVERDRAWLIMIT VALUES
  (1, 1, 1, NULL, NULL, 1, 3000000),
  (2, 1, 2, 1, NULL, 1, 2000000),
  (3, 1, 2, 2, NULL, 2, 100000),
  (4, 1, NULL, NULL, 1, 2, 500000);

-- Analyza a prilohy (IDFILESTORE -> tests/filestore/<IDFILESTORE>/<jmeno>)
INSERT INTO ID_CORPANALYSISREL VALUES (1, 1, 1, 2, 'AN-2024-0010', 1, 2, 1, '2000-01-01', '9999-12-31');
INSERT INTO ID_ANAMAINUSDOC VALUES (1, 7, 5, '2000-01-01', '9999-12-31');
INSERT INTO RM_ATTACHMENT VALUES
  (1, 1, 1, 1, 281, 1, 'RORWA', 'Profitability', NULL, 'Profitability.xlsx', 'srv1', NULL, 'application/vnd.openxmlformats-officedocument.spreadsheetml.sheet', 1, 1, '2024-02-01', NULL, 1, '2000-01-01', '9999-12-31'),
  (2, 3, 1, NULL, 281, 2, 'PRICING', 'Pricing', NULL, 'Pricing.xlsx', 'srv2', NULL, 'application/vnd.openxmlformats-officedocument.spreadsheetml.sheet', 1, 1, '2024-02-01', NULL, 1, '2000-01-01', '9999-12-31'),
  (3, 4, 1, NULL, 281, 3, 'CRCH', 'Credit check', NULL, 'CreditCheck.docx', 'srv3', NULL, 'application/vnd.openxmlformats-officedocument.wordprocessingml.document', 1, 1, '2024-02-01', NULL, 1, '2000-01-01', '9999-12-31'),
  (4, 5, 1, NULL, 281, 4, 'RATING', 'Rating', NULL, 'Rating.pdf', 'srv4', NULL, 'application/pdf', 1, 1, '2024-02-01', NULL, 1, '2000-01-01', '9999-12-31'),
  (5, 7, 1, 1, 281, 5, 'ANALYSIS', 'Corporate analysis', NULL, 'Analysis.docx', 'srv5', NULL, 'application/vnd.openxmlformats-officedocument.wordprocessingml.document', 1, 2, '2024-02-01', NULL, 1, '2000-01-01', '9999-12-31'),
  (6, 3, 2, NULL, 281, NULL, 'OTHER', 'Jiným kanálem', NULL, 'Paper.pdf', NULL, NULL, 'application/pdf', 0, 1, '2024-02-01', NULL, 2, '2000-01-01', '9999-12-31'),
  (7, 4, 2, NULL, 281, 99, 'LOST', 'Chybějící soubor', NULL, 'Lost.pdf', 'srv7', NULL, 'application/pdf', 1, 1, '2024-02-01', NULL, 2, '2000-01-01', '9999-12-31');

-- Dotaznik polozky 1
INSERT INTO RM_TEMPLATEQUESTIONTYPE VALUES (1, 'C_TC_Q');
INSERT INTO RM_TEMPLATEQUESTION VALUES (1, 1, 1), (2, 1, 2);
INSERT INTO RM_QUESTION VALUES (1, 1, 1), (2, 1, 2);
INSERT INTO RM_ANSWER VALUES (1, 1, 1, NULL, 'bez poznámky'), (2, 2, NULL, 'Vlastní odpověď', NULL);
INSERT INTO RM_LANGUAGETEXT VALUES
  (1, 1, 'TEMPLATEQUESTION', 'CZ', 'Je klient v prodlení?', '2000-01-01', '9999-12-31'),
  (2, 1, 'TEMPLATEQUESTION', 'ENG', 'Is the client in default?', '2000-01-01', '9999-12-31'),
  (3, 2, 'TEMPLATEQUESTION', 'CZ', 'Jiné skutečnosti?', '2000-01-01', '9999-12-31'),
  (4, 2, 'TEMPLATEQUESTION', 'ENG', 'Other facts?', '2000-01-01', '9999-12-31'),
  (5, 1, 'TEMPLATEANSWER', 'CZ', 'Ne', '2000-01-01', '9999-12-31'),
  (6, 1, 'TEMPLATEANSWER', 'ENG', 'No', '2000-01-01', '9999-12-31');
