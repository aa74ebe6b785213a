-- Exchange export files and allotment (J39-J43): the bids of an offer selected for the NSE/BSE/OFS bid files, the record of
-- each exported bid line (for regeneration), the registrar's allotment files and the allotment entered by hand.
-- Reads the offer master (03_ipo.sql), the client types' exchange codes (04_lookups.sql) and the bid tables (05_bids.sql).
-- Prices and amounts of bids in paise; nExchange 1 NSE, 3 BSE.

-- ---------------------------------------------------------------- allotment on the bid
-- nAllotedQty NULL = not allotted yet; the refund is what of the amount blocked/payable (nBidAmount) the allotment leaves over
ALTER TABLE tblIPOTransaction
    ADD COLUMN IF NOT EXISTS nAllotedQty     BIGINT      NULL COMMENT 'shares allotted (NULL = no allotment yet)',
    ADD COLUMN IF NOT EXISTS nAllotedPrice   BIGINT      NULL COMMENT 'paise: allotment price a share',
    ADD COLUMN IF NOT EXISTS nRefundAmount   BIGINT      NULL COMMENT 'paise: amount refunded (released) on allotment',
    ADD COLUMN IF NOT EXISTS dtAllotmentDate DATETIME    NULL COMMENT 'time the allotment was applied';

-- ---------------------------------------------------------------- exports
-- One row a bid line written into an exchange file (SetExportInfo); sBidStatus P new, RR modify, CR cancel, PIMR post-issue modify
CREATE TABLE IF NOT EXISTS tblIPOExportInfo (
    nExportId        INT AUTO_INCREMENT PRIMARY KEY,
    nTransactionNo   INT          NOT NULL,
    nBidLineNo       INT          NULL COMMENT 'the bid line of tblIPOBidDetails with the quantity and price exported',
    sBidStatus       VARCHAR(10)  NOT NULL,
    sExportFileName  VARCHAR(200) NOT NULL,
    sExportedBy      VARCHAR(50)  NOT NULL DEFAULT '',
    nExchangeID      INT          NOT NULL,
    nQuantity        BIGINT       NOT NULL DEFAULT 0,
    nPrice           BIGINT       NOT NULL DEFAULT 0 COMMENT 'paise',
    sGroupId         VARCHAR(20)  NOT NULL DEFAULT '',
    nRevisionNo      INT          NOT NULL DEFAULT 0,
    sBankName        VARCHAR(20)  NOT NULL DEFAULT '',
    sLocation        VARCHAR(20)  NOT NULL DEFAULT '',
    sAccountNo       VARCHAR(30)  NOT NULL DEFAULT '',
    sUCCCode         VARCHAR(20)  NOT NULL DEFAULT '',
    dtExportDate     DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (nTransactionNo),
    KEY (sExportFileName)
);

-- ---------------------------------------------------------------- allotment uploads
-- Staging of an IPO allotment file (ImportExportAllocation.UploadAllocation bulk-copies into it; column 0 is not loaded)
CREATE TABLE IF NOT EXISTS tbl_IPOBulkImportTranstionAllocation (
    nId            INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(50)  NOT NULL,
    sExchIPOCode   VARCHAR(20)  NULL,
    sIPOCode       VARCHAR(15)  NULL,
    nApplicationNo BIGINT       NULL,
    nAppliedQty    BIGINT       NULL,
    sClientCode    VARCHAR(30)  NULL,
    nAppliedPrice  DOUBLE       NULL COMMENT 'paise',
    nAllotedQty    BIGINT       NULL,
    nAllotedPrice  DOUBLE       NULL COMMENT 'paise',
    nRefundAmount  DOUBLE       NULL COMMENT 'paise',
    sEnteredBy     VARCHAR(50)  NULL,
    KEY (sTransactionId)
);

-- Staging of an OFS allotment file (UploadOFSAllocation); the bid is found by its UCC and its BSE bid id or NSE order number
CREATE TABLE IF NOT EXISTS tbl_OFSBulkImportTranstionAllocation (
    nId            INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(50)  NOT NULL,
    sExchIPOCode   VARCHAR(20)  NULL COMMENT 'NSE or BSE',
    sIPOCode       VARCHAR(15)  NULL,
    sUCCCode       VARCHAR(20)  NULL,
    sBidId         VARCHAR(30)  NULL,
    sOrderNo       VARCHAR(30)  NULL,
    nAllotedQty    BIGINT       NULL,
    nAllotedPrice  DOUBLE       NULL COMMENT 'paise',
    sEnteredBy     VARCHAR(50)  NULL,
    KEY (sTransactionId)
);

-- The rows of an allotment upload that were not applied, with the reason (IPO: application no. and client code; OFS: UCC, bid id, order no.)
CREATE TABLE IF NOT EXISTS tblIPOAllocationErrorLog (
    nId            INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(50)  NOT NULL,
    sOfferKind     VARCHAR(5)   NOT NULL COMMENT 'IPO or OFS',
    sApplicationNo VARCHAR(30)  NOT NULL DEFAULT '',
    sClientCode    VARCHAR(30)  NOT NULL DEFAULT '',
    sBidId         VARCHAR(30)  NOT NULL DEFAULT '',
    sOrderNo       VARCHAR(30)  NOT NULL DEFAULT '',
    sErrorMessage  VARCHAR(500) NOT NULL,
    KEY (sTransactionId)
);

-- ---------------------------------------------------------------- the bid lines as the export files read them
-- One row a bid line with what ExportNSEFile/ExportBSEFile/ExportOFS*File read: the offer's symbol at the bid's exchange,
-- the client, DP, payment and ASBA details, the category's discount (a percentage when sDiscountFlag is 1, rupees a share when 0)
CREATE OR REPLACE VIEW vwIPOExportBid AS
    SELECT t.nTransactionNo, d.nBidLineNo, t.sIPOCode, m.sIPOName, m.nOfferType, IFNULL(x.sExchangeCode, '') AS sExchangeCode,
           m.sSeries, t.nExchange, t.nApplicationNo, t.sClientId AS sUserId, t.sGroupId,
           TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sUserName, t.sPAN, t.sClientTypeCode, t.sUCCCode,
           t.sDPId, t.sBeneficiaryId, t.sDPType, d.nQuantity, d.nPrice, IF(d.sBidCutOffFlag = 'Y', 2, 1) AS nBidType, d.sBidId,
           t.nMarginAmount, IFNULL(c.sDiscountFlag, '0') AS sDiscountFlag, IFNULL(c.nDiscount, 0) AS nAmtPayable, m.sPyableAmtFlag,
           t.nPaymentMode, IFNULL(t.sChequeNo, '') AS sChequeNo, t.sASBABankCode AS sBankName, t.sASBALocationCode AS sLocation,
           t.sASBAAccountNumber AS sAccountNo, t.nRevisionNo, t.sBidStatus, t.nBidStatus, t.sExportStatus, t.dtBidDate
    FROM tblIPOTransaction t
    JOIN tblIPOBidDetails d ON d.nTransactionNo = t.nTransactionNo
    JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
    LEFT JOIN tblIPOExchange x ON x.sIPOCode = t.sIPOCode AND x.nExchangeID = t.nExchange
    LEFT JOIN tblIPOCategoryDetails c ON c.sIPOCode = t.sIPOCode AND c.nAppCategoryCode = t.nCategoryCode;

DELIMITER //

-- The date of a filter given as dd/MM/yyyy, else in a form of fnIPOToDateTime (dd-MMM-yyyy, yyyy-MM-dd, MM/dd/yyyy hh:mm:ss AM...);
-- NULL when empty or unreadable
CREATE OR REPLACE FUNCTION fnIPOExportDate(p_sDate VARCHAR(50)) RETURNS DATE DETERMINISTIC
    RETURN IF(TRIM(p_sDate) REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$', STR_TO_DATE(TRIM(p_sDate), '%d/%m/%Y'), DATE(fnIPOToDateTime(p_sDate))) //

-- ---------------------------------------------------------------- offer lists (J39, J43)

-- Offers of any type that have opened (current and past), the latest first
CREATE OR REPLACE PROCEDURE stp_GetCurrPastIPO()
    CALL stp_GetCurrPastIPOForExport(NULL) //

-- The IPOs and FPOs that have opened
CREATE OR REPLACE PROCEDURE stp_GetCurrPastIPOFPO()
BEGIN
    SELECT sIPOCode, sIPOName, nOfferType, dtFirstDate, dtLastDate FROM tblIPOMaster
    WHERE dtFirstDate <= NOW() AND nOfferType IN (1, 2) ORDER BY dtLastDate DESC, sIPOCode;
END //

-- The offers of a type (NULL = any) that have opened, the latest first
CREATE OR REPLACE PROCEDURE stp_GetCurrPastIPOForExport(IN p_nOfferType INT)
BEGIN
    SELECT sIPOCode, sIPOName, nOfferType, dtFirstDate, dtLastDate FROM tblIPOMaster
    WHERE dtFirstDate <= NOW() AND (p_nOfferType IS NULL OR nOfferType = p_nOfferType) ORDER BY dtLastDate DESC, sIPOCode;
END //

-- The offers closed no more than the days given ago: the ones whose bids may still be modified post issue
CREATE OR REPLACE PROCEDURE stp_PostIssueIPO(IN p_nDays INT)
BEGIN
    SELECT sIPOCode, sIPOName, nOfferType, dtFirstDate, dtLastDate FROM tblIPOMaster
    WHERE dtLastDate < NOW() AND dtLastDate >= NOW() - INTERVAL IFNULL(p_nDays, 0) DAY ORDER BY dtLastDate DESC, sIPOCode;
END //

-- Offers that have closed (of the offer type given; NULL = any), for the allotment entry
CREATE OR REPLACE PROCEDURE stp_GetPastIPO(IN p_nOfferType INT)
BEGIN
    SELECT sIPOCode, sIPOName, nOfferType, dtFirstDate, dtLastDate FROM tblIPOMaster
    WHERE dtLastDate < NOW() AND (p_nOfferType IS NULL OR nOfferType = p_nOfferType) ORDER BY dtLastDate DESC, sIPOCode;
END //

-- ---------------------------------------------------------------- bid selection (J39)

-- The bid lines of an offer to export: the exchange-side status given (P, RR, CR, PIMR), not yet exported in the bid's revision,
-- not rejected (and, but for cancellations, not cancelled). Offer type, exchange, bid group, the admin's group (a group's admin
-- sees its own group's bids) and, when iDateFlag is 1, the bid dates (dd/MM/yyyy) filter it; each NULL, 0 or '' = not given.
-- sPIOnly 1 keeps the offers closed (post issue).
CREATE OR REPLACE PROCEDURE stp_IPOSelectExportBids(IN p_nOfferType INT, IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_sAdminGroupId VARCHAR(20), IN p_nDateFlag INT, IN p_nExchange INT,
    IN p_sGroupId VARCHAR(20), IN p_bPIOnly TINYINT(1))
BEGIN
    SELECT v.* FROM vwIPOExportBid v JOIN tblIPOMaster m ON m.sIPOCode = v.sIPOCode
    WHERE (IFNULL(p_sIPOCode, '') = '' OR v.sIPOCode = p_sIPOCode)
      AND (IFNULL(p_nOfferType, 0) = 0 OR v.nOfferType = p_nOfferType)
      AND v.sBidStatus = IFNULL(NULLIF(p_sBidStatus, ''), 'P')
      AND v.nBidStatus <> 4 AND (v.nBidStatus <> 3 OR v.sBidStatus = 'CR')
      AND (IFNULL(p_nExchange, 0) = 0 OR v.nExchange = p_nExchange)
      AND (IFNULL(p_sGroupId, '') = '' OR v.sGroupId = p_sGroupId)
      AND (IFNULL(p_sAdminGroupId, '') = '' OR v.sGroupId = p_sAdminGroupId)
      AND (IFNULL(p_nDateFlag, 0) <> 1 OR ((fnIPOExportDate(p_sFromDate) IS NULL OR DATE(v.dtBidDate) >= fnIPOExportDate(p_sFromDate))
                                         AND (fnIPOExportDate(p_sToDate) IS NULL OR DATE(v.dtBidDate) <= fnIPOExportDate(p_sToDate))))
      AND (IFNULL(p_bPIOnly, 0) = 0 OR m.dtLastDate < NOW())
      AND NOT EXISTS (SELECT 1 FROM tblIPOExportInfo e WHERE e.nTransactionNo = v.nTransactionNo AND e.nRevisionNo = v.nRevisionNo
                      AND e.sBidStatus = v.sBidStatus AND IFNULL(e.nBidLineNo, v.nBidLineNo) = v.nBidLineNo)
    ORDER BY v.sIPOCode, v.nApplicationNo, v.nBidLineNo;
END //

-- The bid lines to export of an offer (see stp_IPOSelectExportBids); the admin id is the viewer's and filters nothing
CREATE OR REPLACE PROCEDURE stp_GetTransactionForExport(IN p_nOfferType INT, IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_sAdminId VARCHAR(20), IN p_sAdminGroupId VARCHAR(20), IN p_nDateFlag INT,
    IN p_nExchange INT, IN p_sGroupId VARCHAR(20))
BEGIN
    CALL stp_IPOSelectExportBids(p_nOfferType, p_sIPOCode, p_sBidStatus, p_sFromDate, p_sToDate, p_sAdminGroupId, p_nDateFlag,
                                 p_nExchange, p_sGroupId, 0);
END //

-- Post issue: the bid lines to export of a closed offer (bid status PIMR as a rule)
CREATE OR REPLACE PROCEDURE stp_GetTransactionForPIExport(IN p_sIPOCode VARCHAR(15), IN p_sBidStatus VARCHAR(10),
    IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_sAdminId VARCHAR(20), IN p_sAdminGroupId VARCHAR(20), IN p_nDateFlag INT,
    IN p_nExchange INT, IN p_sGroupId VARCHAR(20))
BEGIN
    CALL stp_IPOSelectExportBids(NULL, p_sIPOCode, IFNULL(NULLIF(p_sBidStatus, ''), 'PIMR'), p_sFromDate, p_sToDate, p_sAdminGroupId,
                                 p_nDateFlag, p_nExchange, p_sGroupId, 1);
END //

-- The bid lines of the bids picked on the screen: XML rows <any><nTransactionNo>n</nTransactionNo></any>... (as
-- PGChequeUpdation.CreateElementXML writes them), of the exchange (NULL = any) and bid status given
CREATE OR REPLACE PROCEDURE stp_IPOSelectedExportBids(IN p_sTransXML TEXT, IN p_nExchange INT, IN p_sBidStatus VARCHAR(10), IN p_bPIOnly TINYINT(1))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sTransXML, 'count(/*)'), 0);
    CREATE OR REPLACE TEMPORARY TABLE ttIPOSelExport (nTransactionNo INT PRIMARY KEY);
    WHILE i <= v_nCount DO
        INSERT IGNORE INTO ttIPOSelExport VALUES (CAST(NULLIF(ExtractValue(p_sTransXML, CONCAT('/*[', i, ']/nTransactionNo')), '') AS UNSIGNED));
        SET i = i + 1;
    END WHILE;
    SELECT v.* FROM vwIPOExportBid v JOIN ttIPOSelExport s ON s.nTransactionNo = v.nTransactionNo
        JOIN tblIPOMaster m ON m.sIPOCode = v.sIPOCode
    WHERE (IFNULL(p_nExchange, 0) = 0 OR v.nExchange = p_nExchange)
      AND v.sBidStatus = IFNULL(NULLIF(p_sBidStatus, ''), IF(p_bPIOnly = 1, 'PIMR', 'P'))
      AND v.nBidStatus <> 4 AND (v.nBidStatus <> 3 OR v.sBidStatus = 'CR')
      AND (IFNULL(p_bPIOnly, 0) = 0 OR m.dtLastDate < NOW())
    ORDER BY v.sIPOCode, v.nApplicationNo, v.nBidLineNo;
    DROP TEMPORARY TABLE ttIPOSelExport;
END //

CREATE OR REPLACE PROCEDURE stp_GetTransactionForSelExport(IN p_sTransXML TEXT, IN p_nExchange INT, IN p_sBidStatus VARCHAR(10))
BEGIN
    CALL stp_IPOSelectedExportBids(p_sTransXML, p_nExchange, p_sBidStatus, 0);
END //

CREATE OR REPLACE PROCEDURE stp_GetPITransactionForSelExport(IN p_sTransXML TEXT, IN p_nExchange INT, IN p_sBidStatus VARCHAR(10))
BEGIN
    CALL stp_IPOSelectedExportBids(p_sTransXML, p_nExchange, p_sBidStatus, 1);
END //

-- ---------------------------------------------------------------- exchange codes and dates (J41)

-- The exchange's category code of a client type: sExchangeCode, its band's code first, then its counter band's
CREATE OR REPLACE PROCEDURE stp_IPOGetExchangeCode(IN p_sClientType VARCHAR(10), IN p_nExchange INT)
BEGIN
    SELECT sIPOExchCode AS sExchangeCode FROM tblIPOClientTypeExchangeCode
    WHERE sClientTypeCode = p_sClientType AND nExchangeID = p_nExchange AND sIPOExchCode <> ''
    ORDER BY bCounter, nId;
END //

-- The exchanges of an offer (by name or code) with its symbol there
CREATE OR REPLACE PROCEDURE stp_IPOGetExchangeCodesForIPO(IN p_sIPOName VARCHAR(100))
BEGIN
    SELECT x.sIPOCode, x.nExchangeID, e.sExchangeName, x.sExchangeCode
    FROM tblIPOExchange x JOIN tblIPOMaster m ON m.sIPOCode = x.sIPOCode JOIN tblIPOExchangeMaster e ON e.nExchangeID = x.nExchangeID
    WHERE m.sIPOName = p_sIPOName OR m.sIPOCode = p_sIPOName ORDER BY x.nExchangeID;
END //

-- The opening and closing of an offer (by name or code)
CREATE OR REPLACE PROCEDURE stp_IPOGetStartEndDatesForIPO(IN p_sIPOName VARCHAR(100))
BEGIN
    SELECT sIPOCode, sIPOName, dtFirstDate, dtLastDate, dtDailyStartTime, dtDailyEndTime FROM tblIPOMaster
    WHERE sIPOName = p_sIPOName OR sIPOCode = p_sIPOName;
END //

-- ---------------------------------------------------------------- export record and regeneration (J41)

-- Records a bid line written into an export file and marks the bid exported: 0, or -1 when there is no such bid.
-- The price (paise) and quantity find the bid line; bank, location and account are the ones written (ASBA)
CREATE OR REPLACE PROCEDURE stp_SetExportInfo(IN p_nTransactionNo INT, IN p_sBidStatus VARCHAR(10), IN p_sExportFileName VARCHAR(200),
    IN p_sExportedBy VARCHAR(50), IN p_nExchange INT, IN p_nQty BIGINT, IN p_dblPrice DOUBLE, IN p_sGroupId VARCHAR(20),
    IN p_nRevisionNo INT, IN p_sBankName VARCHAR(20), IN p_sLocation VARCHAR(20), IN p_sAccountNo VARCHAR(30), IN p_sUCCCode VARCHAR(20))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM tblIPOTransaction WHERE nTransactionNo = p_nTransactionNo) THEN
        SELECT -1;
    ELSE
        INSERT INTO tblIPOExportInfo (nTransactionNo, nBidLineNo, sBidStatus, sExportFileName, sExportedBy, nExchangeID, nQuantity, nPrice,
            sGroupId, nRevisionNo, sBankName, sLocation, sAccountNo, sUCCCode)
        VALUES (p_nTransactionNo,
            (SELECT MIN(nBidLineNo) FROM tblIPOBidDetails WHERE nTransactionNo = p_nTransactionNo AND nQuantity = p_nQty
             AND nPrice = ROUND(p_dblPrice)),
            IFNULL(p_sBidStatus, ''), IFNULL(p_sExportFileName, ''), IFNULL(p_sExportedBy, ''), IFNULL(p_nExchange, 0), IFNULL(p_nQty, 0),
            ROUND(IFNULL(p_dblPrice, 0)), IFNULL(p_sGroupId, ''), IFNULL(p_nRevisionNo, 0), IFNULL(p_sBankName, ''), IFNULL(p_sLocation, ''),
            IFNULL(p_sAccountNo, ''), IFNULL(p_sUCCCode, ''));
        UPDATE tblIPOTransaction SET sExportStatus = 'Y' WHERE nTransactionNo = p_nTransactionNo;
        SELECT 0;
    END IF;
END //

-- The export files written on a day (NULL = any day), by the admin's group and the bids' group (each NULL or '' = any)
CREATE OR REPLACE PROCEDURE stp_IPOGetExportFile(IN p_sRegenDate VARCHAR(30), IN p_sAdminId VARCHAR(20), IN p_sAdminGroupId VARCHAR(20),
    IN p_sSelGroupId VARCHAR(20))
BEGIN
    SELECT e.sExportFileName, e.nExchangeID, x.sExchangeName, e.sBidStatus, MIN(e.sExportedBy) AS sExportedBy,
           MIN(e.dtExportDate) AS dtExportDate, COUNT(*) AS nRecords
    FROM tblIPOExportInfo e LEFT JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
    WHERE (fnIPOExportDate(p_sRegenDate) IS NULL OR DATE(e.dtExportDate) = fnIPOExportDate(p_sRegenDate))
      AND (IFNULL(p_sAdminGroupId, '') = '' OR e.sGroupId = p_sAdminGroupId)
      AND (IFNULL(p_sSelGroupId, '') = '' OR e.sGroupId = p_sSelGroupId)
    GROUP BY e.sExportFileName, e.nExchangeID, x.sExchangeName, e.sBidStatus
    ORDER BY dtExportDate DESC, e.sExportFileName;
END //

-- The bid lines of an export file (written on the day given; NULL = any) as they were exported, in the columns that the
-- export methods read, so that the file can be written again (strExportFlag "R")
CREATE OR REPLACE PROCEDURE stp_IPOExportRegenerate(IN p_sFileName VARCHAR(200), IN p_sRegenDate VARCHAR(30))
BEGIN
    SELECT v.nTransactionNo, v.nBidLineNo, v.sIPOCode, v.sIPOName, v.nOfferType, v.sExchangeCode, v.sSeries, e.nExchangeID AS nExchange,
           v.nApplicationNo, v.sUserId, v.sGroupId, v.sUserName, v.sPAN, v.sClientTypeCode, IF(e.sUCCCode = '', v.sUCCCode, e.sUCCCode) AS sUCCCode,
           v.sDPId, v.sBeneficiaryId, v.sDPType, e.nQuantity, e.nPrice, v.nBidType, v.sBidId, v.nMarginAmount, v.sDiscountFlag,
           v.nAmtPayable, v.sPyableAmtFlag, v.nPaymentMode, v.sChequeNo, IF(e.sBankName = '', v.sBankName, e.sBankName) AS sBankName,
           IF(e.sLocation = '', v.sLocation, e.sLocation) AS sLocation, IF(e.sAccountNo = '', v.sAccountNo, e.sAccountNo) AS sAccountNo,
           e.nRevisionNo, e.sBidStatus, e.sExportFileName, e.dtExportDate
    FROM tblIPOExportInfo e
    JOIN vwIPOExportBid v ON v.nTransactionNo = e.nTransactionNo AND v.nBidLineNo = IFNULL(e.nBidLineNo, 1)
    WHERE e.sExportFileName = p_sFileName
      AND (fnIPOExportDate(p_sRegenDate) IS NULL OR DATE(e.dtExportDate) = fnIPOExportDate(p_sRegenDate))
    ORDER BY e.nExportId;
END //

-- ---------------------------------------------------------------- allotment (J42, J43)

-- Applies an allotment to a bid: quantity and price a share (paise), the refund given (NULL = what the allotment leaves of the
-- amount blocked/payable). An online (PowerGate) bid gets the refund released to the client's IPO product (7) under its reference
-- number; the allotted amount stays blocked. Returns the error in p_sError (NULL = applied)
CREATE OR REPLACE PROCEDURE stp_IPOApplyAllotment(IN p_nTransactionNo INT, IN p_nAllotedQty BIGINT, IN p_nAllotedPrice BIGINT,
    IN p_nRefundAmount BIGINT, OUT p_sError VARCHAR(200))
BEGIN
    DECLARE v_nBidStatus INT;
    DECLARE v_nMaxQty BIGINT;
    DECLARE v_nBidAmount BIGINT;
    DECLARE v_nRefund BIGINT;
    DECLARE v_nPaymentMode INT;
    DECLARE v_sPGRefNo VARCHAR(30);
    DECLARE v_sClientId VARCHAR(20);
    DECLARE v_sGroupId VARCHAR(20);
    DECLARE v_nAlloted BIGINT;
    DECLARE CONTINUE HANDLER FOR NOT FOUND BEGIN END;
    SET p_sError = NULL;
    SELECT t.nBidStatus, t.nBidAmount, t.nPaymentMode, t.sPGRefNo, t.sClientId, t.sGroupId, t.nAllotedQty,
           (SELECT IFNULL(MAX(d.nQuantity), t.nQuantity) FROM tblIPOBidDetails d WHERE d.nTransactionNo = t.nTransactionNo)
    INTO v_nBidStatus, v_nBidAmount, v_nPaymentMode, v_sPGRefNo, v_sClientId, v_sGroupId, v_nAlloted, v_nMaxQty
    FROM tblIPOTransaction t WHERE t.nTransactionNo = p_nTransactionNo;
    IF v_nBidStatus IS NULL THEN
        SET p_sError = 'Application not found';
    ELSEIF v_nBidStatus IN (3, 4) THEN
        SET p_sError = 'Application is cancelled or rejected';
    ELSEIF v_nAlloted IS NOT NULL THEN
        SET p_sError = 'Allotment already applied to the application';
    ELSEIF IFNULL(p_nAllotedQty, -1) < 0 OR IFNULL(p_nAllotedPrice, -1) < 0 THEN
        SET p_sError = 'Alloted Qty or Price is invalid';
    ELSEIF p_nAllotedQty > v_nMaxQty THEN
        SET p_sError = 'Alloted Qty is more than the Qty applied';
    ELSE
        SET v_nRefund = IFNULL(p_nRefundAmount, GREATEST(v_nBidAmount - p_nAllotedQty * p_nAllotedPrice, 0));
        UPDATE tblIPOTransaction SET nAllotedQty = p_nAllotedQty, nAllotedPrice = p_nAllotedPrice, nRefundAmount = v_nRefund,
            dtAllotmentDate = NOW()
        WHERE nTransactionNo = p_nTransactionNo;
        IF v_nPaymentMode = 1 AND v_nRefund > 0 AND IFNULL(v_sPGRefNo, '') NOT IN ('', '0') THEN
            INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType, sDescription)
            VALUES (v_sPGRefNo, v_sClientId, v_sGroupId, 7, v_nRefund, 'ALLOT', CONCAT('Refund on allotment of transaction ', p_nTransactionNo));
        END IF;
    END IF;
END //

-- Applies the rows of an IPO allotment upload to the bids of the offer found by application number; the rows that cannot be
-- applied go to the error log of the upload (an earlier upload under the same id, the same user in the same second, is replaced)
CREATE OR REPLACE PROCEDURE stp_IPOBulkUploadTransAllocation(IN p_sTransactionId VARCHAR(50), IN p_sEnteredBy VARCHAR(50))
BEGIN
    DECLARE v_bDone INT DEFAULT 0;
    DECLARE v_nApplicationNo BIGINT;
    DECLARE v_sIPOCode VARCHAR(15);
    DECLARE v_sClientCode VARCHAR(30);
    DECLARE v_nAllotedQty BIGINT;
    DECLARE v_dblAllotedPrice DOUBLE;
    DECLARE v_dblRefund DOUBLE;
    DECLARE v_nTransactionNo INT;
    DECLARE v_sError VARCHAR(200);
    DECLARE curRows CURSOR FOR SELECT nApplicationNo, sIPOCode, sClientCode, nAllotedQty, nAllotedPrice, nRefundAmount
        FROM tbl_IPOBulkImportTranstionAllocation WHERE sTransactionId = p_sTransactionId ORDER BY nId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_bDone = 1;
    DELETE FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'IPO';
    OPEN curRows;
    read_loop: LOOP
        FETCH curRows INTO v_nApplicationNo, v_sIPOCode, v_sClientCode, v_nAllotedQty, v_dblAllotedPrice, v_dblRefund;
        IF v_bDone = 1 THEN LEAVE read_loop; END IF;
        SET v_nTransactionNo = (SELECT nTransactionNo FROM tblIPOTransaction WHERE sIPOCode = v_sIPOCode AND nApplicationNo = v_nApplicationNo);
        IF v_nTransactionNo IS NULL THEN
            SET v_sError = 'Application No not found for the offer';
        ELSE
            CALL stp_IPOApplyAllotment(v_nTransactionNo, v_nAllotedQty, ROUND(v_dblAllotedPrice), ROUND(v_dblRefund), v_sError);
        END IF;
        IF v_sError IS NOT NULL THEN
            INSERT INTO tblIPOAllocationErrorLog (sTransactionId, sOfferKind, sApplicationNo, sClientCode, sErrorMessage)
            VALUES (p_sTransactionId, 'IPO', IFNULL(v_nApplicationNo, ''), IFNULL(v_sClientCode, ''), v_sError);
        END IF;
    END LOOP;
    CLOSE curRows;
    DELETE FROM tbl_IPOBulkImportTranstionAllocation WHERE sTransactionId = p_sTransactionId;
END //

-- T0: the counts of the upload's refused rows; T1: the rows (ApplicationNo, ClientCode, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_IPOGetAllocationErrorLogs(IN p_sTransactionId VARCHAR(50), IN p_sEnteredBy VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS nErrors FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'IPO';
    SELECT sApplicationNo AS ApplicationNo, sClientCode AS ClientCode, sErrorMessage AS ErrorMessage
    FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'IPO' ORDER BY nId;
END //

-- Applies the rows of an OFS allotment upload: the bid of the offer with the UCC whose bid line carries the BSE bid id or, on
-- NSE, the order number
CREATE OR REPLACE PROCEDURE stp_OFSBulkUploadTransAllocation(IN p_sTransactionId VARCHAR(50), IN p_sEnteredBy VARCHAR(50))
BEGIN
    DECLARE v_bDone INT DEFAULT 0;
    DECLARE v_sExch VARCHAR(20);
    DECLARE v_sIPOCode VARCHAR(15);
    DECLARE v_sUCCCode VARCHAR(20);
    DECLARE v_sBidId VARCHAR(30);
    DECLARE v_sOrderNo VARCHAR(30);
    DECLARE v_nAllotedQty BIGINT;
    DECLARE v_dblAllotedPrice DOUBLE;
    DECLARE v_nTransactionNo INT;
    DECLARE v_sError VARCHAR(200);
    DECLARE curRows CURSOR FOR SELECT sExchIPOCode, sIPOCode, sUCCCode, sBidId, sOrderNo, nAllotedQty, nAllotedPrice
        FROM tbl_OFSBulkImportTranstionAllocation WHERE sTransactionId = p_sTransactionId ORDER BY nId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_bDone = 1;
    DELETE FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'OFS';
    OPEN curRows;
    read_loop: LOOP
        FETCH curRows INTO v_sExch, v_sIPOCode, v_sUCCCode, v_sBidId, v_sOrderNo, v_nAllotedQty, v_dblAllotedPrice;
        IF v_bDone = 1 THEN LEAVE read_loop; END IF;
        SET v_nTransactionNo = (SELECT MIN(t.nTransactionNo) FROM tblIPOTransaction t JOIN tblIPOBidDetails d ON d.nTransactionNo = t.nTransactionNo
            JOIN tblIPOExchangeMaster x ON x.nExchangeID = t.nExchange
            WHERE t.sIPOCode = v_sIPOCode AND t.sUCCCode = v_sUCCCode AND x.sExchangeName = v_sExch
              AND d.sBidId = IF(v_sExch = 'NSE', v_sOrderNo, v_sBidId) AND d.sBidId NOT IN ('', '0'));
        IF v_nTransactionNo IS NULL THEN
            SET v_sError = 'Bid not found for the UCC, Bid Id / Order No and exchange';
        ELSE
            CALL stp_IPOApplyAllotment(v_nTransactionNo, v_nAllotedQty, ROUND(v_dblAllotedPrice), NULL, v_sError);
        END IF;
        IF v_sError IS NOT NULL THEN
            INSERT INTO tblIPOAllocationErrorLog (sTransactionId, sOfferKind, sClientCode, sBidId, sOrderNo, sErrorMessage)
            VALUES (p_sTransactionId, 'OFS', IFNULL(v_sUCCCode, ''), IFNULL(v_sBidId, ''), IFNULL(v_sOrderNo, ''), v_sError);
        END IF;
    END LOOP;
    CLOSE curRows;
    DELETE FROM tbl_OFSBulkImportTranstionAllocation WHERE sTransactionId = p_sTransactionId;
END //

-- T0: the counts of the OFS upload's refused rows; T1: the rows (UCCCode, BidId, OrderNo, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_OFSGetAllocationErrorLogs(IN p_sTransactionId VARCHAR(50), IN p_sEnteredBy VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS nErrors FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'OFS';
    SELECT sClientCode AS UCCCode, sBidId AS BidId, sOrderNo AS OrderNo, sErrorMessage AS ErrorMessage
    FROM tblIPOAllocationErrorLog WHERE sTransactionId = p_sTransactionId AND sOfferKind = 'OFS' ORDER BY nId;
END //

-- The bids of an offer to allot by hand: not cancelled or rejected, of the bid group, the admin's group and the client
-- (client id and group) given (each NULL or '' = any), of the offer type given (NULL/0 = any); the allotment so far
CREATE OR REPLACE PROCEDURE stp_GetTransactionForAllocation(IN p_sIPOCode VARCHAR(15), IN p_sAdminId VARCHAR(20), IN p_sAdminGroupId VARCHAR(20),
    IN p_sGroupId VARCHAR(20), IN p_nOfferType INT, IN p_sUCClientId VARCHAR(20), IN p_sUCGroupId VARCHAR(20))
BEGIN
    SELECT t.nTransactionNo, t.sIPOCode, t.nApplicationNo, t.sClientId, t.sGroupId, TRIM(CONCAT(t.sFName, ' ', t.sLName)) AS sUserName,
           t.nQuantity, t.nPrice, t.nBidAmount, t.nPaymentMode, t.nBidStatus, t.nExchange, t.nAllotedQty, t.nAllotedPrice, t.nRefundAmount
    FROM tblIPOTransaction t JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
    WHERE t.sIPOCode = p_sIPOCode AND t.nBidStatus NOT IN (3, 4)
      AND (IFNULL(p_nOfferType, 0) = 0 OR m.nOfferType = p_nOfferType)
      AND (IFNULL(p_sGroupId, '') = '' OR t.sGroupId = p_sGroupId)
      AND (IFNULL(p_sAdminGroupId, '') = '' OR t.sGroupId = p_sAdminGroupId)
      AND (IFNULL(p_sUCClientId, '') = '' OR t.sClientId = p_sUCClientId)
      AND (IFNULL(p_sUCGroupId, '') = '' OR t.sGroupId = p_sUCGroupId)
    ORDER BY t.nApplicationNo;
END //

-- Allotment entered by hand: XML rows <any><nTransactionNo/><nAllotedQty/><nAllotedPrice/></any>... (price a share in rupees, as
-- keyed). All rows or none: 0 when every row is applied, -1 (nothing applied) when one cannot be
CREATE OR REPLACE PROCEDURE stp_IPOAllocateTransaction(IN p_sAllocateXML TEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sAllocateXML, 'count(/*)'), 0);
    DECLARE v_sQty VARCHAR(30);
    DECLARE v_sPrice VARCHAR(30);
    DECLARE v_sError VARCHAR(200) DEFAULT NULL;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -1; END;
    START TRANSACTION;
    WHILE i <= v_nCount AND v_sError IS NULL DO
        SET v_sQty = TRIM(ExtractValue(p_sAllocateXML, CONCAT('/*[', i, ']/nAllotedQty')));
        SET v_sPrice = TRIM(ExtractValue(p_sAllocateXML, CONCAT('/*[', i, ']/nAllotedPrice')));
        IF v_sQty NOT REGEXP '^[0-9]+$' OR v_sPrice NOT REGEXP '^[0-9]+(\\.[0-9]{1,2})?$' THEN
            SET v_sError = 'Alloted Qty or Price is invalid';
        ELSE
            CALL stp_IPOApplyAllotment(CAST(NULLIF(ExtractValue(p_sAllocateXML, CONCAT('/*[', i, ']/nTransactionNo')), '') AS UNSIGNED),
                CAST(v_sQty AS UNSIGNED), ROUND(CAST(v_sPrice AS DECIMAL(18,2)) * 100), NULL, v_sError);
        END IF;
        SET i = i + 1;
    END WHILE;
    IF v_sError IS NOT NULL OR v_nCount = 0 THEN
        ROLLBACK;
        SELECT -1;
    ELSE
        COMMIT;
        SELECT 0;
    END IF;
END //

DELIMITER ;
