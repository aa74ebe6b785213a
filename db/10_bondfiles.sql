-- Bond exchange files, bond allotment and the bond print list (J55-J59): the bond bids selected for the NSE/BSE bid files and
-- the record of each exported line, the exchange's response file (each bid's status at the exchange), the allotment entered
-- by hand or uploaded from the registrar's file, the bonds for printing. Reads the bond tables of 09_bonds.sql.
-- Amounts of bids in paise (nAmountToPay, nTotalAmount of a series); allotment prices and refunds in rupees, as entered.
-- Exchange ids 1 NSE, 3 BSE (a response file of exchange id 1 is NSE's layout, any other id BSE's).

-- ---------------------------------------------------------------- the bid at the exchange
-- sExchangeStatus as the response file gave it: '1' accepted (sConfirmationNo = the exchange's bid id), '0' rejected
ALTER TABLE tblBondTransaction
    ADD COLUMN IF NOT EXISTS nExchangeID          INT          NULL COMMENT 'exchange whose response file gave the status',
    ADD COLUMN IF NOT EXISTS sExchangeStatus      VARCHAR(15)  NULL COMMENT '1 accepted, 0 rejected (response file)',
    ADD COLUMN IF NOT EXISTS sConfirmationNo      VARCHAR(16)  NULL COMMENT 'the exchange''s bid id / confirmation number',
    ADD COLUMN IF NOT EXISTS sRejectionRemarks    VARCHAR(100) NULL;

-- ---------------------------------------------------------------- allotment on the series of a bid
-- nAllotedQty NULL = not allotted yet
ALTER TABLE tblBondTransactionSeries
    ADD COLUMN IF NOT EXISTS nAllotedQty     BIGINT        NULL COMMENT 'bonds allotted (NULL = no allotment yet)',
    ADD COLUMN IF NOT EXISTS nAllotedPrice   DECIMAL(18,2) NULL COMMENT 'rupees: allotment price a bond',
    ADD COLUMN IF NOT EXISTS nRefundAmount   DECIMAL(20,2) NULL COMMENT 'rupees: refund of the series',
    ADD COLUMN IF NOT EXISTS sAllotedBy      VARCHAR(50)   NULL,
    ADD COLUMN IF NOT EXISTS dtAllotmentDate DATETIME      NULL;

-- ---------------------------------------------------------------- exports
-- One row a bid line (series) written into a bond exchange file (SetExportInfo); nPrice = the line's amount in rupees
CREATE TABLE IF NOT EXISTS tblBondExportInfo (
    nExportId       INT AUTO_INCREMENT PRIMARY KEY,
    nTransactionNo  INT           NOT NULL,
    sBidStatus      VARCHAR(10)   NOT NULL DEFAULT '',
    sExportFileName VARCHAR(200)  NOT NULL,
    sExportedBy     VARCHAR(50)   NOT NULL DEFAULT '',
    nQuantity       BIGINT        NOT NULL DEFAULT 0,
    nPrice          DECIMAL(20,2) NOT NULL DEFAULT 0,
    sGroupId        VARCHAR(20)   NOT NULL DEFAULT '',
    nRevisionNo     INT           NOT NULL DEFAULT 0,
    dtExportDate    DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (nTransactionNo),
    KEY (sExportFileName)
);

-- ---------------------------------------------------------------- response-file import
-- Staging of an exchange response file (BondImportExportTransaction.ImportTranstaction bulk-copies the named columns);
-- sResult A applied, E refused (tblBondImportErrorLog says why)
CREATE TABLE IF NOT EXISTS tbl_BondBulkImportTranstions (
    nRowId              INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId      VARCHAR(60)  NOT NULL,
    sApplicationNo      VARCHAR(20)  NULL,
    sBondName           VARCHAR(100) NULL,
    sBondCode           VARCHAR(20)  NULL,
    sStatus             VARCHAR(15)  NULL,
    sConfirmationNumber VARCHAR(16)  NULL,
    sRejectionRemarks   VARCHAR(500) NULL,
    sErrorText          VARCHAR(500) NULL,
    nEnteredBy          VARCHAR(20)  NULL,
    sSeriesName         VARCHAR(50)  NULL,
    sResult             CHAR(1)      NOT NULL DEFAULT '',
    KEY (sImportTransId)
);

CREATE TABLE IF NOT EXISTS tblBondImportErrorLog (
    nLogId         INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId VARCHAR(60)  NOT NULL,
    sApplicationNo VARCHAR(20)  NOT NULL DEFAULT '',
    sErrorMessage  VARCHAR(500) NOT NULL,
    KEY (sImportTransId)
);

-- ---------------------------------------------------------------- allotment upload
-- Staging of a bond allotment file (ImportBondTransactionAllocation.UploadAllocation: source columns 0..10 go to the columns
-- 1..11, named as the source; nId is not loaded); sResult A applied, E refused
CREATE TABLE IF NOT EXISTS tbl_BondBulkImportTranstionAllocation (
    nId            INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(60)  NOT NULL,
    sExchIPOCode   VARCHAR(20)  NULL,
    sIPOCode       VARCHAR(15)  NULL,
    nApplicationNo BIGINT       NULL,
    sSeriesName    VARCHAR(50)  NULL,
    nAppliedQty    BIGINT       NULL,
    sClientCode    VARCHAR(30)  NULL,
    nAllotedQty    BIGINT       NULL,
    nAllotedPrice  DOUBLE       NULL COMMENT 'rupees',
    nRefundAmount  DOUBLE       NULL COMMENT 'rupees',
    sEnteredBy     VARCHAR(50)  NULL,
    sResult        CHAR(1)      NOT NULL DEFAULT '',
    KEY (sTransactionId)
);

CREATE TABLE IF NOT EXISTS tblBondAllocationErrorLog (
    nLogId         INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(60)  NOT NULL,
    sApplicationNo VARCHAR(30)  NOT NULL DEFAULT '',
    sClientCode    VARCHAR(30)  NOT NULL DEFAULT '',
    sErrorMessage  VARCHAR(500) NOT NULL,
    KEY (sTransactionId)
);

-- ---------------------------------------------------------------- the bid lines as the export files read them
-- One row a series of a bid with what ExportFile/ExportNSEFile/ExportBSEFile read (the exchange's bond code is added by the
-- selection, for the exchange chosen), on the bids as the bond lists read them (vwBondTransaction: bond name, DP name and
-- type, status text). nTotalAmount the series' amount in rupees, nAmountToPay the bid's in paise; GoldBond True/False;
-- the client code of a gold-bond line is the bid's client id
CREATE OR REPLACE VIEW vwBondExportBid AS
    SELECT t.nTransactionNo, t.sBondCode, t.sBondName, t.nApplicationNo, t.sGroupId, t.sClientId AS sUserId,
        TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sUserName, t.sPAN, t.sDPId, t.sDPName, t.sDPType, t.sBeneficiaryId,
        IFNULL(t.sChequeBankBranch, '') AS sChequeBankBranch,
        IFNULL(t.sChequeNo, '') AS sChequeNo, IFNULL(DATE_FORMAT(t.dtChequeDate, '%d/%m/%Y'), '') AS dtChequeDate,
        ts.nSeriesID, s.sSeriesName, ts.nNoOfBonds, CAST(ts.nTotalAmount / 100 AS DECIMAL(20,2)) AS nTotalAmount,
        t.sClientTypeCode, t.nClientCategory, t.nAmountToPay, s.nFaceValue, IF(IFNULL(m.bGoldBond, 0) = 1, 'True', 'False') AS GoldBond,
        s.sNSESeriesCode, s.sBSESeriesCode, t.sClientId AS sClientCode, IFNULL(p.sBSECode, '') AS sBSECategory, '' AS sGuardianName,
        '' AS sGuardianPan, '' AS sIFSC, IFNULL(t.sChequeAccountNo, '') AS sAccountNo, '' AS sAccountTypeDesc,
        t.nPaymentMode, t.nBidStatus, IFNULL(t.sBidStatus, '') AS sBidStatus, t.sExportStatus, t.nRevisionNo, t.dtBidDate
    FROM vwBondTransaction t
    JOIN tblBondMaster m ON m.sBondCode = t.sBondCode
    JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo
    JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    LEFT JOIN tblBondCategoryClientTypeMap p ON p.sBondCode = t.sBondCode AND p.nAppCategoryCode = t.nClientCategory
        AND p.sClientTypeCode = t.sClientTypeCode;

DELIMITER //

-- ---------------------------------------------------------------- bond lists (J55, J57)

-- The bonds whose bid window has opened and closed no more than the days given ago (NULL = any), the latest first;
-- status 1: active bonds only (NULL = not given)
CREATE OR REPLACE PROCEDURE stp_GetCurrPastBond(IN p_nDays INT, IN p_nStatus INT)
BEGIN
    SELECT sBondCode, sBondName, sStatus, dtStartDate, dtEndDate, IF(dtEndDate < NOW(), 'P', 'C') AS sListType FROM vwBondMasterList
    WHERE dtStartDate <= NOW() AND (p_nDays IS NULL OR dtEndDate >= NOW() - INTERVAL p_nDays DAY)
      AND (IFNULL(p_nStatus, 0) <> 1 OR sStatus = 'A')
    ORDER BY dtEndDate DESC, sBondCode;
END //

-- ---------------------------------------------------------------- bid selection (J55)

-- The bid lines to export: bond; bid status (P, CF, ... or 1-4; '' = every bid not cancelled or rejected); the bid dates
-- (dd/MM/yyyy ..., as fnIPOExportDate of 08_exports.sql reads them) when the date flag is 1; the admin's group (a group's
-- admin sees its own group's bids) and the bid group; export status Y/N; the exchange (the bond must be listed there; its
-- code there is sExchangeCode).
-- The admin id is the viewer's and filters nothing. Each NULL, 0 or '' = not given
CREATE OR REPLACE PROCEDURE stp_GetBondTransactionForExport(IN p_sBondCode VARCHAR(15), IN p_sBidStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(50), IN p_sToDate VARCHAR(50), IN p_sAdminId VARCHAR(20), IN p_sAdminGroupId VARCHAR(20), IN p_nDateFlag INT,
    IN p_sGroupId VARCHAR(20), IN p_sExportStatus VARCHAR(5), IN p_nExchange INT)
BEGIN
    SELECT v.*, IFNULL(x.sExchangeCode, '') AS sExchangeCode FROM vwBondExportBid v
    LEFT JOIN tblBondExchange x ON x.sBondCode = v.sBondCode AND x.nExchangeID = IFNULL(p_nExchange, 0)
    WHERE (IFNULL(p_sBondCode, '') = '' OR v.sBondCode = p_sBondCode)
      AND (IF(IFNULL(p_sBidStatus, '') = '', v.nBidStatus NOT IN (3, 4), p_sBidStatus IN (v.sBidStatus, CAST(v.nBidStatus AS CHAR))))
      AND (IFNULL(p_nDateFlag, 0) <> 1 OR ((fnIPOExportDate(p_sFromDate) IS NULL OR DATE(v.dtBidDate) >= fnIPOExportDate(p_sFromDate))
                                         AND (fnIPOExportDate(p_sToDate) IS NULL OR DATE(v.dtBidDate) <= fnIPOExportDate(p_sToDate))))
      AND (IFNULL(p_sAdminGroupId, '') = '' OR v.sGroupId = p_sAdminGroupId)
      AND (IFNULL(p_sGroupId, '') = '' OR v.sGroupId = p_sGroupId)
      AND (IFNULL(p_sExportStatus, '') = '' OR v.sExportStatus = p_sExportStatus)
      AND (IFNULL(p_nExchange, 0) = 0 OR x.sBondCode IS NOT NULL)
    ORDER BY v.sBondCode, v.nApplicationNo, v.nSeriesID;
END //

-- The bid lines of the bids picked on the screen: XML rows <any><nTransactionNo>n</nTransactionNo></any>... (under a root or
-- not), of the bid status given ('' = not cancelled or rejected), with the bond's code at the exchange given
CREATE OR REPLACE PROCEDURE stp_GetBondTransactionForSelExport(IN p_sTransXML TEXT, IN p_sBidStatus VARCHAR(10), IN p_nExchange INT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_sPath VARCHAR(10) DEFAULT IF(IFNULL(ExtractValue(p_sTransXML, 'count(/*/nTransactionNo)'), 0) > 0, '/*', '/*/*');
    DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sTransXML, CONCAT('count(', v_sPath, ')')), 0);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondSelExport (nTransactionNo INT PRIMARY KEY);
    WHILE i <= v_nCount DO
        INSERT IGNORE INTO tmpBondSelExport
        SELECT CAST(NULLIF(TRIM(ExtractValue(p_sTransXML, CONCAT(v_sPath, '[', i, ']/nTransactionNo'))), '') AS UNSIGNED) FROM DUAL
        WHERE TRIM(ExtractValue(p_sTransXML, CONCAT(v_sPath, '[', i, ']/nTransactionNo'))) REGEXP '^[0-9]+$';
        SET i = i + 1;
    END WHILE;
    SELECT v.*, IFNULL(x.sExchangeCode, '') AS sExchangeCode FROM vwBondExportBid v
    JOIN tmpBondSelExport s ON s.nTransactionNo = v.nTransactionNo
    LEFT JOIN tblBondExchange x ON x.sBondCode = v.sBondCode AND x.nExchangeID = IFNULL(p_nExchange, 0)
    WHERE (IF(IFNULL(p_sBidStatus, '') = '', v.nBidStatus NOT IN (3, 4), p_sBidStatus IN (v.sBidStatus, CAST(v.nBidStatus AS CHAR))))
      AND (IFNULL(p_nExchange, 0) = 0 OR x.sBondCode IS NOT NULL)
    ORDER BY v.sBondCode, v.nApplicationNo, v.nSeriesID;
    DROP TEMPORARY TABLE tmpBondSelExport;
END //

-- ---------------------------------------------------------------- export record and codes (J55)

-- Records a bid line written into an exchange file and marks the bid exported (it can no longer be modified or cancelled):
-- 0, or -1 when there is no such bid
CREATE OR REPLACE PROCEDURE stp_SetBondExportInfo(IN p_nTransactionNo INT, IN p_sBidStatus VARCHAR(10), IN p_sExportFileName VARCHAR(200),
    IN p_sExportedBy VARCHAR(50), IN p_nQty BIGINT, IN p_dblPrice DOUBLE, IN p_sGroupId VARCHAR(20), IN p_nRevisionNo INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM tblBondTransaction WHERE nTransactionNo = p_nTransactionNo) THEN
        SELECT -1;
    ELSE
        INSERT INTO tblBondExportInfo (nTransactionNo, sBidStatus, sExportFileName, sExportedBy, nQuantity, nPrice, sGroupId, nRevisionNo)
        VALUES (p_nTransactionNo, IFNULL(p_sBidStatus, ''), IFNULL(p_sExportFileName, ''), IFNULL(p_sExportedBy, ''), IFNULL(p_nQty, 0),
                IFNULL(p_dblPrice, 0), IFNULL(p_sGroupId, ''), IFNULL(p_nRevisionNo, 0));
        UPDATE tblBondTransaction SET sExportStatus = 'Y' WHERE nTransactionNo = p_nTransactionNo;
        SELECT 0;
    END IF;
END //

-- stp_IPOGetExchangeCode, the exchange's category code of a client type, is 08_exports.sql's

-- The exchange's client category of a bond bid: the code that the bond's category maps the client type to at that exchange
-- (exchange by name or id), else the bond code of the client type's band that the amount (rupees) falls in
-- (nCondition 0 none, 1 up to nAmount, 2 above nAmount); '' when there is none
CREATE OR REPLACE PROCEDURE stp_BondsGetMappedClientType(IN p_sBondCode VARCHAR(15), IN p_sClientType VARCHAR(10), IN p_sPrice VARCHAR(30),
    IN p_sExchange VARCHAR(20), IN p_nAppCategory INT)
BEGIN
    DECLARE v_nExchange INT DEFAULT (SELECT MAX(nExchangeID) FROM tblIPOExchangeMaster
                                     WHERE IFNULL(p_sExchange, '') IN (sExchangeName, CAST(nExchangeID AS CHAR)));
    DECLARE v_dblPrice DECIMAL(20,2) DEFAULT IF(IFNULL(p_sPrice, '') REGEXP '^[0-9]+(\\.[0-9]+)?$', CAST(p_sPrice AS DECIMAL(20,2)), 0);
    SELECT COALESCE(
        (SELECT NULLIF(IF(v_nExchange = 1, sNSECode, sBSECode), '') FROM tblBondCategoryClientTypeMap
         WHERE sBondCode = p_sBondCode AND nAppCategoryCode = p_nAppCategory AND sClientTypeCode = p_sClientType),
        (SELECT NULLIF(e.sBondExchCode, '') FROM tblIPOClientTypeExchangeCode e
         WHERE e.sClientTypeCode = p_sClientType AND e.nExchangeID = v_nExchange AND e.sBondExchCode <> ''
           AND (e.nCondition = 0 OR (e.nCondition = 1 AND v_dblPrice <= e.nAmount) OR (e.nCondition = 2 AND v_dblPrice > e.nAmount))
         ORDER BY e.bCounter, e.nId LIMIT 1), '') AS sMappedClientType;
END //

-- ---------------------------------------------------------------- response-file import (J56)

-- A BSE gold-bond response row names the bond (code or its BSE code) and the client: that client's live bid in the bond,
-- its application number and the BSE code of its first series
CREATE OR REPLACE PROCEDURE stp_BondGetAppNoforBSEImport(IN p_sBondCode VARCHAR(20), IN p_sClientCode VARCHAR(30))
BEGIN
    SELECT t.nApplicationNo, IFNULL((SELECT s.sBSESeriesCode FROM tblBondTransactionSeries ts JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
                                     WHERE ts.nTransactionNo = t.nTransactionNo ORDER BY ts.nSeriesID LIMIT 1), '') AS sBSESeriesCode
    FROM tblBondTransaction t
    WHERE (t.sBondCode = p_sBondCode OR EXISTS (SELECT 1 FROM tblBondExchange x WHERE x.sBondCode = t.sBondCode AND x.nExchangeID = 3
                                                 AND x.sExchangeCode = p_sBondCode))
      AND t.sClientId = TRIM(p_sClientCode) AND t.nBidStatus NOT IN (3, 4)
    ORDER BY t.nTransactionNo DESC LIMIT 1;
END //

-- Applies the staged rows of a response file: each row's bid is found by its application number in the bond named (bond code,
-- or the bond's code at the exchange). Status 1 (or, with no status, a confirmation number) = accepted: the bid is confirmed;
-- 0 (or no confirmation) = rejected: the bid is rejected; the status, confirmation number and remarks are kept on the bid.
-- Rows that find no live bid or carry another status are logged and left
CREATE OR REPLACE PROCEDURE stp_BondImportTranstions(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20), IN p_nExchangeId INT)
BEGIN
    DECLARE v_nExchange INT DEFAULT IF(IFNULL(p_nExchangeId, 1) = 1, 1, 3);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondImport AS
        SELECT i.nRowId, TRIM(IFNULL(i.sApplicationNo, '')) AS sApplicationNo,
            CASE WHEN TRIM(IFNULL(i.sStatus, '')) = '' THEN IF(TRIM(IFNULL(i.sConfirmationNumber, '')) <> '', '1', '0')
                 ELSE TRIM(i.sStatus) END AS sResult,
            NULLIF(TRIM(IFNULL(i.sConfirmationNumber, '')), '') AS sConfirmationNo, NULLIF(TRIM(IFNULL(i.sRejectionRemarks, '')), '') AS sRemarks,
            (SELECT MAX(t.nTransactionNo) FROM tblBondTransaction t
             WHERE CAST(t.nApplicationNo AS CHAR) = TRIM(i.sApplicationNo)
               AND (t.sBondCode = TRIM(i.sBondCode) OR EXISTS (SELECT 1 FROM tblBondExchange x WHERE x.sBondCode = t.sBondCode
                                                                AND x.nExchangeID = v_nExchange AND x.sExchangeCode = TRIM(i.sBondCode)))) AS nTransactionNo,
            CAST(NULL AS CHAR(200)) AS sError
        FROM tbl_BondBulkImportTranstions i WHERE i.sImportTransId = p_sImportTransId AND i.sResult = '';
    UPDATE tmpBondImport w LEFT JOIN tblBondTransaction t ON t.nTransactionNo = w.nTransactionNo
    SET w.sError = CASE WHEN t.nTransactionNo IS NULL THEN 'Application No not found for the Bond'
                        WHEN t.nBidStatus = 3 THEN 'Bid is cancelled'
                        WHEN w.sResult NOT IN ('0', '1') THEN 'Invalid Status'
                        ELSE NULL END;
    UPDATE tblBondTransaction t JOIN tmpBondImport w ON w.nTransactionNo = t.nTransactionNo AND w.sError IS NULL
    SET t.nExchangeID = v_nExchange, t.sExchangeStatus = w.sResult, t.sConfirmationNo = w.sConfirmationNo, t.sRejectionRemarks = w.sRemarks,
        t.nBidStatus = IF(w.sResult = '1', 2, 4), t.dtModifiedDate = NOW();
    INSERT INTO tblBondImportErrorLog (sImportTransId, sApplicationNo, sErrorMessage)
        SELECT p_sImportTransId, sApplicationNo, sError FROM tmpBondImport WHERE sError IS NOT NULL ORDER BY nRowId;
    UPDATE tbl_BondBulkImportTranstions i JOIN tmpBondImport w ON w.nRowId = i.nRowId SET i.sResult = IF(w.sError IS NULL, 'A', 'E');
    DROP TEMPORARY TABLE tmpBondImport;
END //

-- T0 the import's counts; T1 its rows not applied (ApplicationNo, ErrorMessage), or "No records found to import" when the
-- import staged no row
CREATE OR REPLACE PROCEDURE stp_BondGetImportTransErrorLogs(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20))
BEGIN
    SELECT COUNT(*) AS nTotalRecords, IFNULL(SUM(sResult = 'A'), 0) AS nImported, IFNULL(SUM(sResult = 'E'), 0) AS nFailed
    FROM tbl_BondBulkImportTranstions WHERE sImportTransId = p_sImportTransId;
    SELECT sApplicationNo AS ApplicationNo, sErrorMessage AS ErrorMessage FROM tblBondImportErrorLog WHERE sImportTransId = p_sImportTransId
    UNION ALL SELECT '', 'No records found to import' FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM tbl_BondBulkImportTranstions WHERE sImportTransId = p_sImportTransId);
END //

-- ---------------------------------------------------------------- allotment (J57, J58)

-- The series of the live bids of a bond not allotted yet (application number, admin's group and bid group when given), of a
-- bond whose window closed no more than the days given ago. nTotalAmount in rupees. The admin id filters nothing
CREATE OR REPLACE PROCEDURE stp_GetBondTransactionForAllocation(IN p_sBondCode VARCHAR(15), IN p_sApplnNo VARCHAR(20), IN p_sAdminId VARCHAR(20),
    IN p_sAdminGroupId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_nDays INT)
BEGIN
    SELECT t.nTransactionNo, t.sBondCode, b.sBondName, t.nApplicationNo, t.sClientId, t.sGroupId, TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sClientName,
        t.sPAN, t.nBidStatus, ts.nSeriesID, s.sSeriesName, s.nFaceValue, ts.nNoOfBonds, CAST(ts.nTotalAmount / 100 AS DECIMAL(20,2)) AS nTotalAmount,
        ts.nAllotedQty, ts.nAllotedPrice, ts.nRefundAmount
    FROM tblBondTransaction t
    JOIN vwBondMasterList b ON b.sBondCode = t.sBondCode
    JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = t.nTransactionNo
    JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    WHERE t.nBidStatus NOT IN (3, 4) AND ts.nAllotedQty IS NULL
      AND (IFNULL(p_sBondCode, '') = '' OR t.sBondCode = p_sBondCode)
      AND (IFNULL(p_sApplnNo, '') = '' OR CAST(t.nApplicationNo AS CHAR) = TRIM(p_sApplnNo))
      AND (IFNULL(p_sAdminGroupId, '') = '' OR t.sGroupId = p_sAdminGroupId)
      AND (IFNULL(p_sGroupId, '') = '' OR t.sGroupId = p_sGroupId)
      AND (p_nDays IS NULL OR b.dtEndDate >= NOW() - INTERVAL p_nDays DAY)
    ORDER BY t.sBondCode, t.nApplicationNo, ts.nSeriesID;
END //

-- Allots the series of bids given as XML rows (under a root: /*/*), fields nTransactionNo, nSeriesID, nAllotedQty, nAllotedPrice
-- (rupees; '' = the series' face value), nRefundAmount (rupees; '' = the series' amount less the allotted bonds' price),
-- sAllotedBy. 0 done; -1 nothing done: a row names no series of a live bid, or allots more bonds than applied for, or none
CREATE OR REPLACE PROCEDURE stp_BondAllocateTransaction(IN p_sAllocateXML TEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sAllocateXML, 'count(/*/*)'), 0);
    CREATE OR REPLACE TEMPORARY TABLE tmpBondAllot (nTransactionNo VARCHAR(20), nSeriesID VARCHAR(20), nAllotedQty VARCHAR(20),
        nAllotedPrice VARCHAR(30), nRefundAmount VARCHAR(30), sAllotedBy VARCHAR(50));
    WHILE i <= v_nCount DO
        INSERT INTO tmpBondAllot VALUES (fnBondXmlField(p_sAllocateXML, i, 'nTransactionNo'), fnBondXmlField(p_sAllocateXML, i, 'nSeriesID'),
            fnBondXmlField(p_sAllocateXML, i, 'nAllotedQty'), fnBondXmlField(p_sAllocateXML, i, 'nAllotedPrice'),
            fnBondXmlField(p_sAllocateXML, i, 'nRefundAmount'), fnBondXmlField(p_sAllocateXML, i, 'sAllotedBy'));
        SET i = i + 1;
    END WHILE;
    IF v_nCount = 0 OR EXISTS (SELECT 1 FROM tmpBondAllot a WHERE NOT (a.nAllotedQty REGEXP '^[0-9]+$')
            OR NOT (a.nAllotedPrice = '' OR a.nAllotedPrice REGEXP '^[0-9]+(\\.[0-9]{1,2})?$')
            OR NOT (a.nRefundAmount = '' OR a.nRefundAmount REGEXP '^[0-9]+(\\.[0-9]{1,2})?$')
            OR NOT EXISTS (SELECT 1 FROM tblBondTransactionSeries ts JOIN tblBondTransaction t ON t.nTransactionNo = ts.nTransactionNo
                           WHERE CAST(ts.nTransactionNo AS CHAR) = a.nTransactionNo AND CAST(ts.nSeriesID AS CHAR) = a.nSeriesID
                             AND t.nBidStatus NOT IN (3, 4) AND CAST(a.nAllotedQty AS UNSIGNED) <= ts.nNoOfBonds)) THEN
        SELECT -1;
    ELSE
        UPDATE tblBondTransactionSeries ts JOIN tmpBondAllot a ON CAST(ts.nTransactionNo AS CHAR) = a.nTransactionNo AND CAST(ts.nSeriesID AS CHAR) = a.nSeriesID
        JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
        SET ts.nAllotedQty = CAST(a.nAllotedQty AS UNSIGNED),
            ts.nAllotedPrice = IF(a.nAllotedPrice = '', s.nFaceValue, CAST(a.nAllotedPrice AS DECIMAL(18,2))),
            ts.nRefundAmount = IF(a.nRefundAmount = '', GREATEST(ts.nTotalAmount / 100 - CAST(a.nAllotedQty AS UNSIGNED)
                                   * IF(a.nAllotedPrice = '', s.nFaceValue, CAST(a.nAllotedPrice AS DECIMAL(18,2))), 0), CAST(a.nRefundAmount AS DECIMAL(20,2))),
            ts.sAllotedBy = a.sAllotedBy, ts.dtAllotmentDate = NOW();
        SELECT 0;
    END IF;
    DROP TEMPORARY TABLE tmpBondAllot;
END //

-- Applies the staged rows of an allotment file: the bond (its code), the exchange's code of the bond (or the bond code), the
-- live bid of the application number, the series it applied for (by name or exchange series code) with the applied quantity,
-- the client (client id or PAN). The allotted price is the series' face value when not given, the refund the amount less the
-- allotted bonds' price when not given. Rows that do not match are logged and left
CREATE OR REPLACE PROCEDURE stp_BondBulkUploadTransAllocation(IN p_sTransactionId VARCHAR(60), IN p_sEnteredBy VARCHAR(50))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmpBondAllotUpload AS
        SELECT u.nId, u.sExchIPOCode, u.sIPOCode, u.nApplicationNo, u.sClientCode, u.nAppliedQty, u.nAllotedQty, u.nAllotedPrice, u.nRefundAmount,
            (SELECT MAX(t.nTransactionNo) FROM tblBondTransaction t WHERE t.sBondCode = u.sIPOCode AND t.nApplicationNo = u.nApplicationNo
             AND t.nBidStatus NOT IN (3, 4)) AS nTransactionNo,
            (SELECT MAX(s.nSeriesID) FROM tblBondSeries s WHERE s.sBondCode = u.sIPOCode
             AND TRIM(u.sSeriesName) IN (s.sSeriesName, NULLIF(s.sNSESeriesCode, ''), NULLIF(s.sBSESeriesCode, ''))) AS nSeriesID,
            CAST(NULL AS CHAR(200)) AS sError
        FROM tbl_BondBulkImportTranstionAllocation u WHERE u.sTransactionId = p_sTransactionId AND u.sResult = '';
    UPDATE tmpBondAllotUpload w
    LEFT JOIN tblBondTransaction t ON t.nTransactionNo = w.nTransactionNo
    LEFT JOIN tblBondTransactionSeries ts ON ts.nTransactionNo = w.nTransactionNo AND ts.nSeriesID = w.nSeriesID
    SET w.sError = CASE
        WHEN NOT EXISTS (SELECT 1 FROM tblBondMaster m WHERE m.sBondCode = w.sIPOCode) THEN 'Bond Code does not exist'
        WHEN NOT (w.sExchIPOCode = w.sIPOCode OR EXISTS (SELECT 1 FROM tblBondExchange x WHERE x.sBondCode = w.sIPOCode AND x.sExchangeCode = w.sExchIPOCode))
            THEN 'Exchange Bond Code does not belong to the Bond'
        WHEN t.nTransactionNo IS NULL THEN 'Application No not found for the Bond'
        WHEN ts.nTransactionNo IS NULL THEN 'Series not applied for in this application'
        WHEN NOT (TRIM(w.sClientCode) IN (t.sClientId, t.sPAN)) THEN 'Client Code does not match the application'
        WHEN w.nAppliedQty <> ts.nNoOfBonds THEN 'Applied Qty does not match the application'
        WHEN w.nAllotedQty > ts.nNoOfBonds THEN 'Alloted Qty is more than the applied Qty'
        ELSE NULL END;
    UPDATE tblBondTransactionSeries ts JOIN tmpBondAllotUpload w ON w.nTransactionNo = ts.nTransactionNo AND w.nSeriesID = ts.nSeriesID AND w.sError IS NULL
    JOIN tblBondSeries s ON s.nSeriesID = ts.nSeriesID
    SET ts.nAllotedQty = w.nAllotedQty, ts.nAllotedPrice = IFNULL(w.nAllotedPrice, s.nFaceValue),
        ts.nRefundAmount = IFNULL(w.nRefundAmount, GREATEST(ts.nTotalAmount / 100 - w.nAllotedQty * IFNULL(w.nAllotedPrice, s.nFaceValue), 0)),
        ts.sAllotedBy = IFNULL(p_sEnteredBy, ''), ts.dtAllotmentDate = NOW();
    INSERT INTO tblBondAllocationErrorLog (sTransactionId, sApplicationNo, sClientCode, sErrorMessage)
        SELECT p_sTransactionId, IFNULL(nApplicationNo, ''), IFNULL(sClientCode, ''), sError FROM tmpBondAllotUpload
        WHERE sError IS NOT NULL ORDER BY nId;
    UPDATE tbl_BondBulkImportTranstionAllocation u JOIN tmpBondAllotUpload w ON w.nId = u.nId SET u.sResult = IF(w.sError IS NULL, 'A', 'E');
    DROP TEMPORARY TABLE tmpBondAllotUpload;
END //

-- T0 the upload's counts; T1 its rows not applied (ApplicationNo, ClientCode, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_BondGetAllocationErrorLogs(IN p_sTransactionId VARCHAR(60), IN p_sEnteredBy VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS nTotalRecords, IFNULL(SUM(sResult = 'A'), 0) AS nAlloted, IFNULL(SUM(sResult = 'E'), 0) AS nFailed
    FROM tbl_BondBulkImportTranstionAllocation WHERE sTransactionId = p_sTransactionId;
    SELECT sApplicationNo AS ApplicationNo, sClientCode AS ClientCode, sErrorMessage AS ErrorMessage
    FROM tblBondAllocationErrorLog WHERE sTransactionId = p_sTransactionId ORDER BY nLogId;
END //

-- ---------------------------------------------------------------- print list (J59)

-- Every bond with what a printed list shows: status, bid window, lead manager, rating, registrar, series (name face value
-- tenure), exchanges (name code); the latest first
CREATE OR REPLACE PROCEDURE stp_GetBondDetails()
BEGIN
    SELECT b.sBondCode, b.sBondName, b.sStatus, b.dtStartDate, b.dtEndDate, b.sLeadManager, b.sRating, b.sRatingAgency,
        IFNULL(r.sRegistrarName, '') AS sRegistrarName, b.nSeriesCount,
        IFNULL((SELECT GROUP_CONCAT(CONCAT(s.sSeriesName, ' ', s.nFaceValue, ' ', s.nTenure) ORDER BY s.nSeriesID SEPARATOR ', ')
                FROM tblBondSeries s WHERE s.sBondCode = b.sBondCode), '') AS sSeriesDetails,
        IFNULL((SELECT GROUP_CONCAT(CONCAT(x.sExchangeName, ' ', e.sExchangeCode) ORDER BY e.nExchangeID SEPARATOR ', ')
                FROM tblBondExchange e JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID WHERE e.sBondCode = b.sBondCode), '') AS sExchangeDetails
    FROM vwBondMasterList b LEFT JOIN tblIPORegistrarMaster r ON r.nRegistrarID = b.nRegistrarID
    ORDER BY b.dtStartDate IS NULL, b.dtStartDate DESC, b.sBondCode;
END //

DELIMITER ;
