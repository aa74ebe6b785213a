-- Users and clients (WebAdmin), client funds (PowerGate) and the PG bids' cheque details (J4-J8).
-- Amounts are in paise. Payment mode 1 on a bid is PowerGate (online): those bids get cheque details.

-- A client of the back office: registered (logs in with sLoginUserId/sLoginGroupId) or walk-in (bManualClient = 1).
-- nProductAllowed is a bit mask of the product ids the client may use (4 = IPO).
CREATE TABLE tblWAClientMaster (
    nWAUserId                    INT AUTO_INCREMENT PRIMARY KEY,
    sLoginUserId                 VARCHAR(20)  NULL,
    sLoginGroupId                VARCHAR(20)  NOT NULL DEFAULT '',
    sFName                       VARCHAR(100) NOT NULL DEFAULT '',
    sLName                       VARCHAR(100) NOT NULL DEFAULT '',
    sPAN                         VARCHAR(10)  NOT NULL DEFAULT '',
    sBrokerCode                  VARCHAR(20)  NOT NULL DEFAULT '',
    sSubBrokerCode               VARCHAR(20)  NOT NULL DEFAULT '',
    sAddress1                    VARCHAR(200) NOT NULL DEFAULT '',
    sAddress2                    VARCHAR(200) NOT NULL DEFAULT '',
    sAddress3                    VARCHAR(200) NOT NULL DEFAULT '',
    sCustodianCode               VARCHAR(20)  NOT NULL DEFAULT '',
    sBSECode                     VARCHAR(20)  NOT NULL DEFAULT '',
    sNSECode                     VARCHAR(20)  NOT NULL DEFAULT '',
    sClientTypeCode              VARCHAR(20)  NOT NULL DEFAULT '',
    nCategoryId                  INT          NOT NULL DEFAULT 0,
    nProductAllowed              INT          NOT NULL DEFAULT 0,
    bODINUser                    TINYINT(1)   NOT NULL DEFAULT 0,
    bMFIPOOrdersValidationStatus TINYINT(1)   NOT NULL DEFAULT 0,
    bManualClient                TINYINT(1)   NOT NULL DEFAULT 0,
    bActive                      TINYINT(1)   NOT NULL DEFAULT 1,
    sManagerIP                   VARCHAR(50)  NOT NULL DEFAULT '',
    sManagerVersion              VARCHAR(20)  NOT NULL DEFAULT '',
    sCFT                         VARCHAR(500) NOT NULL DEFAULT '',
    UNIQUE (sLoginUserId, sLoginGroupId)
);

-- The depository accounts of a client
CREATE TABLE tblWAClientDPDetails (
    nWAUserId            INT         NOT NULL,
    sDPId                VARCHAR(20) NOT NULL,
    sClientBeneficiaryId VARCHAR(20) NOT NULL,
    bDefaultDP           TINYINT(1)  NOT NULL DEFAULT 0,
    sDPName              VARCHAR(100) NOT NULL DEFAULT '',
    PRIMARY KEY (nWAUserId, sDPId, sClientBeneficiaryId)
);

-- The back-office users (admins)
CREATE TABLE tblWAAdminUser (
    nAdminUniqueId INT AUTO_INCREMENT PRIMARY KEY,
    sAdminUserId   VARCHAR(20)  NOT NULL UNIQUE,
    sAdminName     VARCHAR(100) NOT NULL DEFAULT ''
);

-- The trading member (sLoginGroupId '') and the members of the groups, as printed on the TRS
CREATE TABLE tblWAMemberMaster (
    sLoginGroupId  VARCHAR(20)  NOT NULL PRIMARY KEY,
    sMemberName    VARCHAR(200) NOT NULL DEFAULT '',
    sSyndicateCode VARCHAR(20)  NOT NULL DEFAULT '',
    sAddress1      VARCHAR(200) NOT NULL DEFAULT '',
    sAddress2      VARCHAR(200) NOT NULL DEFAULT '',
    sAddress3      VARCHAR(200) NOT NULL DEFAULT '',
    sPhoneNo1      VARCHAR(20)  NOT NULL DEFAULT '',
    sPhoneNo2      VARCHAR(20)  NOT NULL DEFAULT '',
    sFaxNo1        VARCHAR(20)  NOT NULL DEFAULT '',
    sEmailID       VARCHAR(100) NOT NULL DEFAULT ''
);

-- PowerGate ledger: every credit and debit of a client's product (7 = IPO); a product's balance is the sum of its rows
CREATE TABLE tblPGTransaction (
    nTxnId       INT AUTO_INCREMENT PRIMARY KEY,
    sTxnRefNo    VARCHAR(30)  NOT NULL,
    sClientId    VARCHAR(20)  NOT NULL,
    sGroupId     VARCHAR(20)  NOT NULL DEFAULT '',
    nProductCode INT          NOT NULL,
    nAmount      BIGINT       NOT NULL,
    sTxnType     VARCHAR(10)  NOT NULL DEFAULT '',
    sManagerIP   VARCHAR(50)  NOT NULL DEFAULT '',
    sDescription VARCHAR(500) NOT NULL DEFAULT '',
    dtTxnDate    DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (sClientId, sGroupId, nProductCode),
    KEY (sTxnRefNo)
);

-- PowerGate reference numbers handed out
CREATE TABLE tblPGReferenceNo (
    nRefId    INT AUTO_INCREMENT PRIMARY KEY,
    dtCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The order in which a client's products feed the IPO product when its balance is short (sStatus 'Y' = in use)
CREATE TABLE tblPGPrioritySettings (
    sClientId    VARCHAR(20) NOT NULL,
    sGroupId     VARCHAR(20) NOT NULL DEFAULT '',
    nProductCode INT         NOT NULL,
    nPriority    INT         NOT NULL,
    sStatus      CHAR(1)     NOT NULL DEFAULT 'Y',
    PRIMARY KEY (sClientId, sGroupId, nProductCode)
);

-- The bids of an offer, one row an application. nBidStatus 1 pending, 2 confirmed, 3 cancelled, 4 rejected (tblIPOOrderStatusMaster);
-- nPaymentMode 1 online (PowerGate), 2 cheque, 3 ASBA, 4 UPI (tblIPOPaymentModeMaster); amounts and prices in paise
CREATE TABLE tblIPOTransaction (
    nTransactionNo     INT AUTO_INCREMENT PRIMARY KEY,
    sIPOCode           VARCHAR(15)  NOT NULL,
    nApplicationNo     BIGINT       NOT NULL,
    nWAUserId          BIGINT       NULL,
    sClientId          VARCHAR(20)  NOT NULL DEFAULT '',
    sGroupId           VARCHAR(20)  NOT NULL DEFAULT '',
    sClientTypeCode    VARCHAR(10)  NOT NULL DEFAULT '',
    nCategoryCode      INT          NOT NULL DEFAULT 1,
    nBidStatus         INT          NOT NULL DEFAULT 1,
    nPaymentMode       INT          NOT NULL DEFAULT 1,
    nQuantity          BIGINT       NOT NULL DEFAULT 0,
    nPrice             BIGINT       NOT NULL DEFAULT 0,
    bCutOffFlag        TINYINT(1)   NOT NULL DEFAULT 0,
    nBidAmount         BIGINT       NOT NULL DEFAULT 0,
    sPGRefNo           VARCHAR(30)  NOT NULL DEFAULT '',
    sExportStatus      CHAR(1)      NOT NULL DEFAULT 'N',
    dtBidDate          DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    sChequeNo          VARCHAR(16)  NULL,
    sChequeBankId      VARCHAR(20)  NULL,
    sChequeBankBranch  VARCHAR(100) NULL,
    sChequeBankBranch1 VARCHAR(40)  NULL,
    dtChequeDate       DATE         NULL,
    sChequeMICRNo      VARCHAR(15)  NULL,
    sChequeAccountNo   VARCHAR(30)  NULL,
    sChequeEnteredBy   VARCHAR(50)  NULL,
    UNIQUE (sIPOCode, nApplicationNo)
);

-- Staging of an uploaded cheque-details file (PGChequeUpload bulk-copies into it)
CREATE TABLE tbl_IPOBulkPGChequeDetails (
    sImportTransId     VARCHAR(50)  NOT NULL,
    sLoginGroupId      VARCHAR(20)  NULL,
    sLoginUserId       VARCHAR(20)  NULL,
    sIPOCode           VARCHAR(15)  NULL,
    nApplicationNo     VARCHAR(20)  NULL,
    sChequeBankBranch  VARCHAR(100) NULL,
    sChequeBankBranch1 VARCHAR(40)  NULL,
    dtChequeDate       VARCHAR(10)  NULL,
    sChequeNo          VARCHAR(10)  NULL,
    sChequeMICRNo      VARCHAR(15)  NULL,
    sEnteredBy         VARCHAR(50)  NULL,
    KEY (sImportTransId)
);

DELIMITER //

-- ---------------------------------------------------------------- users

-- The user record of a client: ODIN flag, manager, client facilities
CREATE OR REPLACE PROCEDURE stp_WAGetUserDetails(IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20))
BEGIN
    SELECT nWAUserId, sLoginUserId, sLoginGroupId, bODINUser, sManagerIP, sManagerVersion, sCFT, bActive
    FROM tblWAClientMaster WHERE sLoginUserId = p_sLoginUserId AND sLoginGroupId = p_sLoginGroupId;
END //

-- -1 no such client, -2 the product is not allowed to the client, -3 inactive client, else the client's nWAUserId
CREATE OR REPLACE PROCEDURE stp_WAValidateClientIdAndProduct(IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_nProductId INT)
BEGIN
    DECLARE v_nWAUserId INT DEFAULT NULL;
    DECLARE v_nProductAllowed INT;
    DECLARE v_bActive TINYINT;
    SELECT nWAUserId, nProductAllowed, bActive INTO v_nWAUserId, v_nProductAllowed, v_bActive FROM tblWAClientMaster
    WHERE sLoginUserId = p_sLoginUserId AND sLoginGroupId = p_sLoginGroupId AND bManualClient = 0;
    SELECT CASE WHEN v_nWAUserId IS NULL THEN '-1'
                WHEN v_nProductAllowed & IFNULL(p_nProductId, 4) = 0 THEN '-2'
                WHEN v_bActive = 0 THEN '-3'
                ELSE CAST(v_nWAUserId AS CHAR) END;
END //

-- A back-office user
CREATE OR REPLACE PROCEDURE stp_WAGetAdminUserDetails(IN p_sAdminUserId VARCHAR(20))
BEGIN
    SELECT nAdminUniqueId, sAdminUserId, sAdminName FROM tblWAAdminUser WHERE sAdminUserId = p_sAdminUserId;
END //

-- The active registered clients, of the client id and group given (each NULL or '' = any)
CREATE OR REPLACE PROCEDURE stp_WAGetAllMappedRetailUsers(IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20))
BEGIN
    SELECT sLoginUserId, sLoginGroupId, sFName, sLName FROM tblWAClientMaster
    WHERE bManualClient = 0 AND bActive = 1
      AND (IFNULL(p_sLoginUserId, '') = '' OR sLoginUserId = p_sLoginUserId)
      AND (IFNULL(p_sLoginGroupId, '') = '' OR sLoginGroupId = p_sLoginGroupId)
    ORDER BY sLoginGroupId, sLoginUserId;
END //

-- The member of a group ('' = the trading member)
CREATE OR REPLACE PROCEDURE stp_WAGetMemberDetails(IN p_sLoginGroupId VARCHAR(20))
BEGIN
    SELECT sMemberName, sSyndicateCode, sAddress1, sAddress2, sAddress3, sPhoneNo1, sPhoneNo2, sFaxNo1, sEmailID
    FROM tblWAMemberMaster WHERE sLoginGroupId = IFNULL(p_sLoginGroupId, '');
END //

-- ---------------------------------------------------------------- client details (UserDetails)

-- T0: the registered client (the application category given, if any, stands for the client type); T1: its DP accounts, the default first
CREATE OR REPLACE PROCEDURE stp_IPOGetRegisteredClientDetails(IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_sAppCatCode VARCHAR(20))
BEGIN
    DECLARE v_nWAUserId INT DEFAULT NULL;
    SELECT nWAUserId INTO v_nWAUserId FROM tblWAClientMaster
    WHERE sLoginUserId = p_sLoginUserId AND sLoginGroupId = p_sLoginGroupId AND bManualClient = 0;
    SELECT nWAUserId, sFName, sLName, sBrokerCode, sSubBrokerCode, sAddress1, sAddress2, sAddress3, sCustodianCode,
           sBSECode, sNSECode, nProductAllowed, bODINUser, sPAN, bMFIPOOrdersValidationStatus,
           IF(IFNULL(p_sAppCatCode, '') = '', sClientTypeCode, p_sAppCatCode) AS sClientTypeCode
    FROM tblWAClientMaster WHERE nWAUserId = v_nWAUserId;
    SELECT sDPId, sClientBeneficiaryId, bDefaultDP FROM tblWAClientDPDetails WHERE nWAUserId = v_nWAUserId
    ORDER BY bDefaultDP DESC, sDPId;
END //

-- A walk-in client found by PAN (when given) or else by a beneficiary id. T0: the client; T1: its DP accounts (only the beneficiary given, if any)
CREATE OR REPLACE PROCEDURE stp_IPOManualClientDetails(IN p_sPAN VARCHAR(10), IN p_sBeneficiaryId VARCHAR(20))
BEGIN
    DECLARE v_nWAUserId INT DEFAULT NULL;
    IF IFNULL(p_sPAN, '') <> '' THEN
        SELECT MIN(nWAUserId) INTO v_nWAUserId FROM tblWAClientMaster WHERE bManualClient = 1 AND sPAN = p_sPAN;
    ELSE
        SELECT MIN(c.nWAUserId) INTO v_nWAUserId FROM tblWAClientMaster c
        JOIN tblWAClientDPDetails d ON d.nWAUserId = c.nWAUserId
        WHERE c.bManualClient = 1 AND d.sClientBeneficiaryId = p_sBeneficiaryId;
    END IF;
    SELECT sLoginUserId, sLoginGroupId, nWAUserId, sFName, sLName, sBrokerCode, sSubBrokerCode, sAddress1, sAddress2, sAddress3,
           sCustodianCode, bODINUser, sPAN, bMFIPOOrdersValidationStatus, sClientTypeCode, nCategoryId
    FROM tblWAClientMaster WHERE nWAUserId = v_nWAUserId;
    SELECT sDPId, sClientBeneficiaryId, bDefaultDP FROM tblWAClientDPDetails
    WHERE nWAUserId = v_nWAUserId AND (IFNULL(p_sBeneficiaryId, '') = '' OR sClientBeneficiaryId = p_sBeneficiaryId)
    ORDER BY bDefaultDP DESC, sDPId;
END //

-- Saves a walk-in client: the one of the nWAUserId given, else the walk-in client of the PAN, else a new one.
-- The DP account given becomes the client's default. T0: nWAUserId
CREATE OR REPLACE PROCEDURE stp_UpdateIPOManualClientDetails(IN p_sWAUserId VARCHAR(20), IN p_sPAN VARCHAR(10), IN p_sBeneficiaryId VARCHAR(20),
    IN p_sDPId VARCHAR(20), IN p_sClientTypeCode VARCHAR(20), IN p_sCategoryId VARCHAR(10), IN p_sName VARCHAR(100),
    IN p_sBrokerCode VARCHAR(20), IN p_sSubBrokerCode VARCHAR(20), IN p_sAddress VARCHAR(200), IN p_sCustodianCode VARCHAR(20))
BEGIN
    DECLARE v_nWAUserId INT DEFAULT NULL;
    SELECT nWAUserId INTO v_nWAUserId FROM tblWAClientMaster
    WHERE bManualClient = 1 AND CAST(nWAUserId AS CHAR) = IFNULL(p_sWAUserId, '');
    IF v_nWAUserId IS NULL THEN
        SELECT MIN(nWAUserId) INTO v_nWAUserId FROM tblWAClientMaster WHERE bManualClient = 1 AND sPAN = p_sPAN;
    END IF;
    IF v_nWAUserId IS NULL THEN
        INSERT INTO tblWAClientMaster (bManualClient, nProductAllowed) VALUES (1, 4);
        SET v_nWAUserId = LAST_INSERT_ID();
    END IF;
    UPDATE tblWAClientMaster SET sPAN = IFNULL(p_sPAN, ''), sClientTypeCode = IFNULL(p_sClientTypeCode, ''),
        nCategoryId = IFNULL(NULLIF(p_sCategoryId, ''), 0), sFName = IFNULL(p_sName, ''), sBrokerCode = IFNULL(p_sBrokerCode, ''),
        sSubBrokerCode = IFNULL(p_sSubBrokerCode, ''), sAddress1 = IFNULL(p_sAddress, ''), sCustodianCode = IFNULL(p_sCustodianCode, '')
    WHERE nWAUserId = v_nWAUserId;
    IF IFNULL(p_sBeneficiaryId, '') <> '' THEN
        UPDATE tblWAClientDPDetails SET bDefaultDP = 0 WHERE nWAUserId = v_nWAUserId;
        INSERT INTO tblWAClientDPDetails (nWAUserId, sDPId, sClientBeneficiaryId, bDefaultDP)
        VALUES (v_nWAUserId, IFNULL(p_sDPId, ''), p_sBeneficiaryId, 1) ON DUPLICATE KEY UPDATE bDefaultDP = 1;
    END IF;
    SELECT v_nWAUserId AS nWAUserId;
END //

-- The exchange client codes (UCC) of a registered client; no row when it has none
CREATE OR REPLACE PROCEDURE stp_IPOClientUCCDetails(IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20))
BEGIN
    SELECT sLoginUserId, sLoginGroupId, sNSECode, sBSECode FROM tblWAClientMaster
    WHERE sLoginUserId = p_sLoginUserId AND sLoginGroupId = p_sLoginGroupId AND (sNSECode <> '' OR sBSECode <> '');
END //

-- ---------------------------------------------------------------- PowerGate (clsFundAllocation)

-- A new PowerGate reference number
CREATE OR REPLACE PROCEDURE stp_PGGetUniqueRefNo()
BEGIN
    INSERT INTO tblPGReferenceNo () VALUES ();
    SELECT CONCAT('PG', DATE_FORMAT(NOW(), '%y%m%d'), LPAD(LAST_INSERT_ID(), 8, '0'));
END //

-- The balance of a client's product, in paise
CREATE OR REPLACE PROCEDURE stp_PGGetProductBalance(IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_nProductCode INT)
BEGIN
    SELECT IFNULL(SUM(nAmount), 0) FROM tblPGTransaction
    WHERE sClientId = p_sClientId AND sGroupId = IFNULL(p_sGroupId, '') AND nProductCode = p_nProductCode;
END //

-- An allocation under a reference number: the same product given twice blocks the amount (paise) on it,
-- two products move the amount from the first to the second. 'N' when the amount is not positive or the
-- first product's balance is short, else 'Y'
CREATE OR REPLACE PROCEDURE stp_PGFundAllocation(IN p_sTxnRefNo VARCHAR(30), IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20),
    IN p_nFromProduct INT, IN p_nToProduct INT, IN p_nAmount BIGINT, IN p_sTxnType VARCHAR(10), IN p_sManagerIP VARCHAR(50))
BEGIN
    DECLARE v_nBalance BIGINT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT 'N'; END;
    START TRANSACTION;
    SELECT IFNULL(SUM(nAmount), 0) INTO v_nBalance FROM tblPGTransaction
    WHERE sClientId = p_sClientId AND sGroupId = IFNULL(p_sGroupId, '') AND nProductCode = p_nFromProduct FOR UPDATE;
    IF IFNULL(p_nAmount, 0) <= 0 OR v_nBalance < p_nAmount THEN
        ROLLBACK;
        SELECT 'N';
    ELSE
        INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType, sManagerIP)
        VALUES (p_sTxnRefNo, p_sClientId, IFNULL(p_sGroupId, ''), p_nFromProduct, -p_nAmount, IFNULL(p_sTxnType, ''), IFNULL(p_sManagerIP, ''));
        IF p_nToProduct <> p_nFromProduct THEN
            INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType, sManagerIP)
            VALUES (p_sTxnRefNo, p_sClientId, IFNULL(p_sGroupId, ''), p_nToProduct, p_nAmount, IFNULL(p_sTxnType, ''), IFNULL(p_sManagerIP, ''));
        END IF;
        COMMIT;
        SELECT 'Y';
    END IF;
END //

-- The client's products in their priority order (of the status given; NULL = all)
CREATE OR REPLACE PROCEDURE stp_PGGetPrioritySettings(IN p_sClientId VARCHAR(20), IN p_sStatus CHAR(1), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT nProductCode, nPriority, sStatus FROM tblPGPrioritySettings
    WHERE sClientId = p_sClientId AND sGroupId = IFNULL(p_sGroupId, '') AND (p_sStatus IS NULL OR sStatus = p_sStatus)
    ORDER BY nPriority;
END //

-- 'Y' when allocations stand under the reference number, else 'N'
CREATE OR REPLACE PROCEDURE stp_PGCheckResponse(IN p_sTxnRefNo VARCHAR(30))
BEGIN
    SELECT IF(EXISTS (SELECT 1 FROM tblPGTransaction WHERE sTxnRefNo = p_sTxnRefNo), 'Y', 'N');
END //

-- ---------------------------------------------------------------- PG bids' cheque details

-- The PG bids (not cancelled or rejected) of an IPO with their cheque details; application no. 0/NULL = all,
-- isClient = only the client's own bids, dates dd/MM/yyyy on the bid date, export status; each NULL or '' = not given
CREATE OR REPLACE PROCEDURE stp_IPOGetPGChequeList(IN p_sIPOCode VARCHAR(15), IN p_nApplicationNo BIGINT, IN p_bIsClient TINYINT(1),
    IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sFromDate VARCHAR(10), IN p_sToDate VARCHAR(10), IN p_sExportStatus CHAR(1))
BEGIN
    SELECT nTransactionNo, sIPOCode, nApplicationNo, sClientId, sGroupId, nBidAmount, sPGRefNo, nBidStatus, sExportStatus, dtBidDate,
           sChequeNo, sChequeBankId, sChequeBankBranch, sChequeBankBranch1, dtChequeDate, sChequeMICRNo, sChequeAccountNo
    FROM tblIPOTransaction
    WHERE nPaymentMode = 1 AND nBidStatus NOT IN (3, 4)
      AND (IFNULL(p_sIPOCode, '') = '' OR sIPOCode = p_sIPOCode)
      AND (IFNULL(p_nApplicationNo, 0) = 0 OR nApplicationNo = p_nApplicationNo)
      AND (IFNULL(p_bIsClient, 0) = 0 OR (sClientId = p_sClientId AND sGroupId = p_sGroupId))
      AND (IFNULL(p_sFromDate, '') = '' OR DATE(dtBidDate) >= STR_TO_DATE(p_sFromDate, '%d/%m/%Y'))
      AND (IFNULL(p_sToDate, '') = '' OR DATE(dtBidDate) <= STR_TO_DATE(p_sToDate, '%d/%m/%Y'))
      AND (IFNULL(p_sExportStatus, '') = '' OR sExportStatus = p_sExportStatus)
    ORDER BY sIPOCode, nApplicationNo;
END //

-- The bids of the IPO that already carry the cheque number of the bank: no row = the number is free
CREATE OR REPLACE PROCEDURE stp_IPOCheckNewCheqNo(IN p_sIPOCode VARCHAR(15), IN p_sBankName VARCHAR(100), IN p_sChequeNo VARCHAR(10))
BEGIN
    SELECT nApplicationNo, sChequeNo, sChequeBankBranch FROM tblIPOTransaction
    WHERE sIPOCode = p_sIPOCode AND sChequeBankBranch = p_sBankName AND sChequeNo = p_sChequeNo AND nBidStatus NOT IN (3, 4);
END //

-- Writes one cheque into each PG bid of the XML rows (<any><sIPOCode/><nApplicationNo/><sChequeNo/></any>...): the row's cheque
-- number, else the next one of the series. The bank is the name given, else the bank id. T0: a row a bid, nSuccess 0 when
-- the bid is no PG bid, the number lies outside the series or another bid of the IPO has it from that bank
CREATE OR REPLACE PROCEDURE stp_IPOUpdatePGChequeDetails(IN p_sPGChequeInfo TEXT, IN p_sBankId VARCHAR(20), IN p_sFromSeries VARCHAR(10),
    IN p_sToSeries VARCHAR(10), IN p_sMICRCode VARCHAR(15), IN p_dtChequeDate DATETIME, IN p_sAccountNo VARCHAR(30),
    IN p_sBankName VARCHAR(100), IN p_sBankBranch VARCHAR(40))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_nCount INT DEFAULT ExtractValue(p_sPGChequeInfo, 'count(/*)');
    DECLARE v_nNext BIGINT DEFAULT IFNULL(NULLIF(p_sFromSeries, ''), 0);
    DECLARE v_sBank VARCHAR(100) DEFAULT IFNULL(p_sBankName, p_sBankId);
    DECLARE v_sIPOCode VARCHAR(15);
    DECLARE v_nApplicationNo BIGINT;
    DECLARE v_sChequeNo VARCHAR(10);
    DECLARE v_sMessage VARCHAR(100);
    CREATE OR REPLACE TEMPORARY TABLE ttPGChequeResult (nApplicationNo BIGINT, sIPOCode VARCHAR(15), sChequeNo VARCHAR(10), nSuccess INT, sMessage VARCHAR(100));
    WHILE i <= v_nCount DO
        SET v_sIPOCode = ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/sIPOCode'));
        SET v_nApplicationNo = ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/nApplicationNo'));
        SET v_sChequeNo = NULLIF(ExtractValue(p_sPGChequeInfo, CONCAT('/*[', i, ']/sChequeNo')), '');
        IF v_sChequeNo IS NULL THEN
            SET v_sChequeNo = LPAD(v_nNext, 6, '0');
            SET v_nNext = v_nNext + 1;
        END IF;
        SET v_sMessage = CASE
            WHEN NOT EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = v_sIPOCode AND nApplicationNo = v_nApplicationNo
                             AND nPaymentMode = 1 AND nBidStatus NOT IN (3, 4)) THEN 'No PG bid of this application number'
            WHEN IFNULL(p_sFromSeries, '') <> '' AND CAST(v_sChequeNo AS UNSIGNED) < CAST(p_sFromSeries AS UNSIGNED) THEN 'Cheque number outside the series'
            WHEN IFNULL(p_sToSeries, '') <> '' AND CAST(v_sChequeNo AS UNSIGNED) > CAST(p_sToSeries AS UNSIGNED) THEN 'Cheque number outside the series'
            WHEN EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = v_sIPOCode AND nApplicationNo <> v_nApplicationNo
                         AND sChequeBankBranch = v_sBank AND sChequeNo = v_sChequeNo AND nBidStatus NOT IN (3, 4)) THEN 'Cheque number already used'
            ELSE NULL END;
        IF v_sMessage IS NULL THEN
            UPDATE tblIPOTransaction SET sChequeNo = v_sChequeNo, sChequeBankId = p_sBankId, sChequeBankBranch = v_sBank,
                sChequeBankBranch1 = p_sBankBranch, dtChequeDate = p_dtChequeDate, sChequeMICRNo = p_sMICRCode, sChequeAccountNo = p_sAccountNo
            WHERE sIPOCode = v_sIPOCode AND nApplicationNo = v_nApplicationNo;
        END IF;
        INSERT INTO ttPGChequeResult VALUES (v_nApplicationNo, v_sIPOCode, v_sChequeNo, IF(v_sMessage IS NULL, 1, 0), IFNULL(v_sMessage, ''));
        SET i = i + 1;
    END WHILE;
    SELECT nApplicationNo, sIPOCode, sChequeNo, nSuccess, sMessage FROM ttPGChequeResult;
    DROP TEMPORARY TABLE ttPGChequeResult;
END //

-- Takes the cheque details of an upload into its PG bids. T0: the rows refused, with the reason
-- (one row 'No records found to import' when the upload has no rows)
CREATE OR REPLACE PROCEDURE stp_IPOUploadPGChequeDetails(IN p_sImportTransId VARCHAR(50), IN p_sEnteredBy VARCHAR(50))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE ttPGChequeUpload AS
        SELECT b.*, CAST(NULL AS CHAR(100)) AS sError FROM tbl_IPOBulkPGChequeDetails b WHERE b.sImportTransId = p_sImportTransId;
    UPDATE ttPGChequeUpload u LEFT JOIN tblIPOTransaction t ON t.sIPOCode = u.sIPOCode AND t.nApplicationNo = u.nApplicationNo
    SET u.sError = CASE WHEN t.nTransactionNo IS NULL THEN 'Application number not found for the IPO'
                        WHEN t.sClientId <> u.sLoginUserId OR t.sGroupId <> u.sLoginGroupId THEN 'Application does not belong to the client'
                        WHEN t.nPaymentMode <> 1 OR t.nBidStatus IN (3, 4) THEN 'Application is not a PG bid'
                        WHEN EXISTS (SELECT 1 FROM tblIPOTransaction o WHERE o.sIPOCode = u.sIPOCode AND o.nApplicationNo <> t.nApplicationNo
                                     AND o.sChequeBankBranch = u.sChequeBankBranch AND o.sChequeNo = u.sChequeNo AND o.nBidStatus NOT IN (3, 4))
                             THEN 'Cheque number already used'
                        WHEN (SELECT COUNT(*) FROM tbl_IPOBulkPGChequeDetails d WHERE d.sImportTransId = p_sImportTransId AND d.sIPOCode = u.sIPOCode
                              AND d.sChequeBankBranch = u.sChequeBankBranch AND d.sChequeNo = u.sChequeNo) > 1 THEN 'Cheque number repeated in the file'
                        ELSE NULL END;
    UPDATE tblIPOTransaction t JOIN ttPGChequeUpload u ON t.sIPOCode = u.sIPOCode AND t.nApplicationNo = u.nApplicationNo AND u.sError IS NULL
    SET t.sChequeNo = u.sChequeNo, t.sChequeBankBranch = u.sChequeBankBranch, t.sChequeBankBranch1 = u.sChequeBankBranch1,
        t.dtChequeDate = STR_TO_DATE(u.dtChequeDate, '%m/%d/%Y'), t.sChequeMICRNo = u.sChequeMICRNo, t.sChequeEnteredBy = p_sEnteredBy;
    IF NOT EXISTS (SELECT 1 FROM ttPGChequeUpload) THEN
        SELECT '' AS ApplicationNo, '' AS IPOCode, '' AS sLoginGroupId, '' AS sLoginUserId, 'No records found to import' AS ErrorMessage;
    ELSE
        SELECT nApplicationNo AS ApplicationNo, sIPOCode AS IPOCode, sLoginGroupId, sLoginUserId, sError AS ErrorMessage
        FROM ttPGChequeUpload WHERE sError IS NOT NULL;
    END IF;
    DELETE FROM tbl_IPOBulkPGChequeDetails WHERE sImportTransId = p_sImportTransId;
    DROP TEMPORARY TABLE ttPGChequeUpload;
END //

DELIMITER ;
