-- Exchange error codes (ExchangeErrorCode, J45), the master uploads of ImportExport (J44: error codes, location-to-bank
-- mapping) and the exchange response files of BSE and NSE (J37, J38): staged by bulk copy, matched to the bids of
-- db/05_bids.sql and logged. Exchange ids 1 NSE, 3 BSE; nBidStatus 1 pending, 2 confirmed, 3 cancelled, 4 rejected.

-- ---------------------------------------------------------------- exchange error codes
-- The error codes of each exchange with their description
CREATE TABLE tblIPOExchangeErrorCode (
    nExchangeID    INT          NOT NULL,
    sErrorCode     VARCHAR(10)  NOT NULL,
    sErrorDescp    VARCHAR(200) NOT NULL DEFAULT '',
    PRIMARY KEY (nExchangeID, sErrorCode)
);

-- Staging of an uploaded error-code file (ImportExport bulk-copies code, description, exchange, upload id and user)
CREATE TABLE tbl_IPOBulkErrorCode (
    nBulkId        INT AUTO_INCREMENT PRIMARY KEY,
    sErrorCode     VARCHAR(50)  NULL,
    sErrorDescp    VARCHAR(500) NULL,
    nExchangeID    INT          NULL,
    sTransactionId VARCHAR(60)  NOT NULL,
    sEnteredBy     VARCHAR(50)  NULL,
    KEY (sTransactionId)
);

-- Staging of an uploaded location-to-bank mapping file
CREATE TABLE tbl_WABulkLocationBankMapping (
    nBulkId        INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(60)  NOT NULL,
    sBankId        VARCHAR(20)  NULL,
    sCityCode      VARCHAR(10)  NULL,
    nMappingType   INT          NULL,
    nStatus        INT          NULL,
    sEnteredBy     VARCHAR(50)  NULL,
    KEY (sTransactionId)
);

-- The rows of a master upload that were refused, by upload transaction
CREATE TABLE tblWAUploadErrorLog (
    nLogId         INT AUTO_INCREMENT PRIMARY KEY,
    sTransactionId VARCHAR(60)  NOT NULL,
    sBankCode      VARCHAR(20)  NOT NULL DEFAULT '',
    sErrorMessage  VARCHAR(500) NOT NULL,
    KEY (sTransactionId)
);

-- ---------------------------------------------------------------- exchange response files
-- The exchange's error code of a bid line (the bid id and error text of the line are db/05_bids.sql's)
ALTER TABLE tblIPOBidDetails
    ADD COLUMN IF NOT EXISTS sErrorCode VARCHAR(10) NOT NULL DEFAULT '' COMMENT 'exchange error code of the line (tblIPOExchangeErrorCode)';

-- Staging of a BSE response file for bids (BSE.ImportTranstaction) and for post-issue bids (BSE.PIImportTranstaction)
CREATE TABLE tbl_IPOBulkBSEImportTranstions (
    nRowId          INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId  VARCHAR(60)  NOT NULL,
    sSymbol         VARCHAR(20)  NULL,
    sApplicationNo  VARCHAR(20)  NULL,
    sClientType     VARCHAR(10)  NULL,
    sClientName     VARCHAR(100) NULL,
    sDepositoryName VARCHAR(10)  NULL,
    sDPID           VARCHAR(20)  NULL,
    sBeneficiaryId  VARCHAR(20)  NULL,
    sQty            VARCHAR(20)  NULL,
    sCutOffFlag     VARCHAR(5)   NULL,
    sPrice          VARCHAR(20)  NULL,
    sCheqRecFlag    VARCHAR(5)   NULL,
    sMarginAmount   VARCHAR(20)  NULL,
    sChequeNumber   VARCHAR(20)  NULL,
    sPANNO          VARCHAR(10)  NULL,
    sBankName       VARCHAR(100) NULL,
    sLocation       VARCHAR(100) NULL,
    sAccountNo      VARCHAR(20)  NULL,
    sBidId          VARCHAR(20)  NULL,
    sActionCode     VARCHAR(5)   NULL,
    sErrorText      VARCHAR(100) NULL,
    nEnteredBy      VARCHAR(20)  NULL,
    bProcessed      TINYINT(1)   NOT NULL DEFAULT 0,
    KEY (sImportTransId)
);
CREATE TABLE tbl_IPOBulkPIBSEImportTranstions LIKE tbl_IPOBulkBSEImportTranstions;

-- Staging of a BSE OFS response file
CREATE TABLE tbl_OFSBulkBSEImportTranstions (
    nRowId                 INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId         VARCHAR(60)  NOT NULL,
    sSymbol                VARCHAR(20)  NULL,
    sClientType            VARCHAR(10)  NULL,
    sClientCPCode          VARCHAR(20)  NULL,
    sUCCCode               VARCHAR(20)  NULL,
    sCustodianClearingCode VARCHAR(20)  NULL,
    nQty                   BIGINT       NULL,
    nPrice                 DOUBLE       NULL,
    sMargin                VARCHAR(5)   NULL,
    sBidId                 VARCHAR(20)  NULL,
    sActionCode            VARCHAR(5)   NULL,
    sErrorText             VARCHAR(100) NULL,
    nEnteredBy             VARCHAR(20)  NULL,
    bProcessed             TINYINT(1)   NOT NULL DEFAULT 0,
    KEY (sImportTransId)
);

-- Staging of an NSE response file for bids (NSE.ImportTranstaction) and for post-issue bids (NSE.PIImportTranstaction)
CREATE TABLE tbl_IPOBulkNSEImportTranstions (
    nRowId            INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId    VARCHAR(60)  NOT NULL,
    nEnteredBy        VARCHAR(20)  NULL,
    sMarketType       VARCHAR(5)   NULL,
    sBuySell          VARCHAR(5)   NULL,
    sSymbol           VARCHAR(20)  NULL,
    sSeries           VARCHAR(5)   NULL,
    sBeneficiaryId    VARCHAR(20)  NULL,
    sDepositoryId     VARCHAR(20)  NULL,
    sPrice            VARCHAR(20)  NULL,
    sInvestorCategory VARCHAR(10)  NULL,
    sQty              VARCHAR(20)  NULL,
    sMargin           VARCHAR(20)  NULL,
    sApplicationNo    VARCHAR(20)  NULL,
    sPANNO            VARCHAR(10)  NULL,
    sChequeNumber     VARCHAR(20)  NULL,
    sDepositoryName   VARCHAR(10)  NULL,
    sOrderNo          VARCHAR(20)  NULL,
    sErrorCode        VARCHAR(20)  NULL,
    sActionCode       VARCHAR(5)   NULL,
    sUserId           VARCHAR(50)  NULL,
    sRemarks          VARCHAR(200) NULL,
    sErrorText        VARCHAR(200) NULL,
    bProcessed        TINYINT(1)   NOT NULL DEFAULT 0,
    KEY (sImportTransId)
);
CREATE TABLE tbl_IPOBulkPINSEImportTranstions LIKE tbl_IPOBulkNSEImportTranstions;

-- Staging of an NSE OFS response file
CREATE TABLE tbl_OFSBulkNSEImportTranstions (
    nRowId         INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId VARCHAR(60) NOT NULL,
    sBookType      VARCHAR(5)  NULL,
    sBuySell       VARCHAR(5)  NULL,
    sSymbol        VARCHAR(20) NULL,
    sSeries        VARCHAR(5)  NULL,
    nQty           BIGINT      NULL,
    nPrice         DOUBLE      NULL,
    sProCli        VARCHAR(5)  NULL,
    sUCC           VARCHAR(20) NULL,
    sClientCPCode  VARCHAR(20) NULL,
    sBlockCollat   VARCHAR(5)  NULL,
    sOrderNo       VARCHAR(20) NULL,
    sErrorCode     VARCHAR(20) NULL,
    nEnteredBy     VARCHAR(20) NULL,
    bProcessed     TINYINT(1)  NOT NULL DEFAULT 0,
    KEY (sImportTransId)
);

-- The staged rows of one import in one shape (sKind IPO, PI or OFS; price in rupees as the file has it), with what became of
-- each: sResult A accepted by the exchange, R rejected by the exchange, E not applied (see tblIPOImportErrorLog)
CREATE TABLE tblIPOImportWork (
    nWorkId        INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId VARCHAR(60)  NOT NULL,
    sKind          VARCHAR(5)   NOT NULL,
    nExchange      INT          NOT NULL,
    sSymbol        VARCHAR(20)  NOT NULL DEFAULT '',
    sApplicationNo VARCHAR(20)  NOT NULL DEFAULT '',
    sUCC           VARCHAR(20)  NOT NULL DEFAULT '',
    sClientCPCode  VARCHAR(20)  NOT NULL DEFAULT '',
    sQty           VARCHAR(20)  NOT NULL DEFAULT '',
    sPrice         VARCHAR(20)  NOT NULL DEFAULT '',
    sBidId         VARCHAR(20)  NOT NULL DEFAULT '',
    sActionCode    VARCHAR(5)   NOT NULL DEFAULT '',
    sErrorCode     VARCHAR(20)  NOT NULL DEFAULT '',
    sErrorText     VARCHAR(200) NOT NULL DEFAULT '',
    sResult        CHAR(1)      NOT NULL DEFAULT '',
    KEY (sImportTransId, sKind)
);

-- The rows of an import that could not be applied
CREATE TABLE tblIPOImportErrorLog (
    nLogId         INT AUTO_INCREMENT PRIMARY KEY,
    sImportTransId VARCHAR(60)  NOT NULL,
    sKind          VARCHAR(5)   NOT NULL,
    sApplicationNo VARCHAR(20)  NOT NULL DEFAULT '',
    sOrderNo       VARCHAR(20)  NOT NULL DEFAULT '',
    sSymbol        VARCHAR(20)  NOT NULL DEFAULT '',
    sClientCPCode  VARCHAR(20)  NOT NULL DEFAULT '',
    sUCC           VARCHAR(20)  NOT NULL DEFAULT '',
    sQty           VARCHAR(20)  NOT NULL DEFAULT '',
    sPrice         VARCHAR(20)  NOT NULL DEFAULT '',
    sErrorMessage  VARCHAR(500) NOT NULL,
    KEY (sImportTransId, sKind)
);

DELIMITER //

-- ---------------------------------------------------------------- exchange error codes (J45)
-- Adds (mode A or '') or edits (E) an error code of an exchange: 0 done; -1 not added: the code exists already or there is
-- no such exchange; 1 no such code (edit)
CREATE OR REPLACE PROCEDURE stp_IPOInsertUpdateExchErrorCode(IN p_sExchange VARCHAR(10), IN p_sErrorCode VARCHAR(10),
    IN p_sErrorDescp VARCHAR(200), IN p_sMode VARCHAR(1))
BEGIN
    IF IFNULL(p_sMode, '') IN ('', 'A') THEN
        IF EXISTS (SELECT 1 FROM tblIPOExchangeErrorCode WHERE nExchangeID = p_sExchange AND sErrorCode = TRIM(p_sErrorCode))
           OR NOT EXISTS (SELECT 1 FROM tblIPOExchangeMaster WHERE nExchangeID = p_sExchange) THEN
            SELECT -1 AS nResult;
        ELSE
            INSERT INTO tblIPOExchangeErrorCode (nExchangeID, sErrorCode, sErrorDescp) VALUES (p_sExchange, TRIM(p_sErrorCode), IFNULL(p_sErrorDescp, ''));
            SELECT 0 AS nResult;
        END IF;
    ELSEIF EXISTS (SELECT 1 FROM tblIPOExchangeErrorCode WHERE nExchangeID = p_sExchange AND sErrorCode = TRIM(p_sErrorCode)) THEN
        UPDATE tblIPOExchangeErrorCode SET sErrorDescp = IFNULL(p_sErrorDescp, '')
        WHERE nExchangeID = p_sExchange AND sErrorCode = TRIM(p_sErrorCode);
        SELECT 0 AS nResult;
    ELSE
        SELECT 1 AS nResult;
    END IF;
END //

-- The error codes: flag V lists them (exchange id and code given = that one only, '' = all), flag E fetches the one code
CREATE OR REPLACE PROCEDURE stp_IPOGetErrorCodes(IN p_sExchangeId VARCHAR(10), IN p_sErrorCode VARCHAR(10), IN p_sFlag VARCHAR(1))
BEGIN
    IF p_sFlag = 'E' THEN
        SELECT e.nExchangeID, x.sExchangeName, e.sErrorCode, e.sErrorDescp
        FROM tblIPOExchangeErrorCode e JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
        WHERE e.nExchangeID = p_sExchangeId AND e.sErrorCode = p_sErrorCode;
    ELSE
        SELECT e.nExchangeID, x.sExchangeName, e.sErrorCode, e.sErrorDescp
        FROM tblIPOExchangeErrorCode e JOIN tblIPOExchangeMaster x ON x.nExchangeID = e.nExchangeID
        WHERE (IFNULL(p_sExchangeId, '') IN ('', '0') OR e.nExchangeID = p_sExchangeId)
          AND (IFNULL(p_sErrorCode, '') = '' OR e.sErrorCode = p_sErrorCode)
        ORDER BY e.nExchangeID, e.sErrorCode;
    END IF;
END //

-- ---------------------------------------------------------------- master uploads (J44)
-- Takes the staged error codes of the upload into the master (a code of the exchange that exists gets the new
-- description); refuses unknown exchanges, codes over 10 characters, descriptions over 200 and codes repeated in the file
CREATE OR REPLACE PROCEDURE stp_IPOBulkUploadErrorCode(IN p_sTransactionId VARCHAR(60), IN p_sEnteredBy VARCHAR(50))
BEGIN
    INSERT INTO tblWAUploadErrorLog (sTransactionId, sErrorMessage)
    SELECT b.sTransactionId, CONCAT('Error Code ', b.sErrorCode, ': ',
        CASE WHEN x.nExchangeID IS NULL THEN CONCAT('Exchange ID ', b.nExchangeID, ' invalid')
             WHEN CHAR_LENGTH(b.sErrorCode) > 10 THEN 'Error Code cannot be of more than 10 characters'
             WHEN CHAR_LENGTH(IFNULL(b.sErrorDescp, '')) > 200 THEN 'Error Description cannot be of more than 200 characters'
             ELSE 'Error Code repeated in the file for the exchange' END)
    FROM tbl_IPOBulkErrorCode b LEFT JOIN tblIPOExchangeMaster x ON x.nExchangeID = b.nExchangeID
    WHERE b.sTransactionId = p_sTransactionId
      AND (x.nExchangeID IS NULL OR CHAR_LENGTH(b.sErrorCode) > 10 OR CHAR_LENGTH(IFNULL(b.sErrorDescp, '')) > 200
           OR (SELECT COUNT(*) FROM tbl_IPOBulkErrorCode d WHERE d.sTransactionId = b.sTransactionId
               AND d.nExchangeID = b.nExchangeID AND d.sErrorCode = b.sErrorCode) > 1)
    ORDER BY b.nBulkId;

    INSERT INTO tblIPOExchangeErrorCode (nExchangeID, sErrorCode, sErrorDescp)
    SELECT b.nExchangeID, b.sErrorCode, IFNULL(b.sErrorDescp, '')
    FROM tbl_IPOBulkErrorCode b JOIN tblIPOExchangeMaster x ON x.nExchangeID = b.nExchangeID
    WHERE b.sTransactionId = p_sTransactionId AND CHAR_LENGTH(b.sErrorCode) <= 10 AND CHAR_LENGTH(IFNULL(b.sErrorDescp, '')) <= 200
      AND (SELECT COUNT(*) FROM tbl_IPOBulkErrorCode d WHERE d.sTransactionId = b.sTransactionId
           AND d.nExchangeID = b.nExchangeID AND d.sErrorCode = b.sErrorCode) = 1
    ON DUPLICATE KEY UPDATE sErrorDescp = VALUES(sErrorDescp);
END //

-- T0: the rows staged by the upload; T1: the refused rows (ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_IPOGetErrorLogs(IN p_sTransactionId VARCHAR(60), IN p_sEnteredBy VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS nTotalRecords FROM tbl_IPOBulkErrorCode WHERE sTransactionId = p_sTransactionId;
    SELECT sErrorMessage AS ErrorMessage FROM tblWAUploadErrorLog WHERE sTransactionId = p_sTransactionId ORDER BY nLogId;
END //

-- Takes the staged location-to-bank mappings into tblWALocationBankMapping (a mapping that exists gets the new status);
-- refuses unknown banks and cities and mappings repeated in the file
CREATE OR REPLACE PROCEDURE stp_WAUploadLocationBankMapping(IN p_sTransactionId VARCHAR(60), IN p_sUserId VARCHAR(50))
BEGIN
    INSERT INTO tblWAUploadErrorLog (sTransactionId, sBankCode, sErrorMessage)
    SELECT b.sTransactionId, b.sBankId,
        CASE WHEN k.sBankId IS NULL THEN CONCAT('Bank Code ', b.sBankId, ' not found')
             WHEN c.sCityCode IS NULL THEN CONCAT('City Code ', b.sCityCode, ' not found')
             ELSE CONCAT('Mapping of City Code ', b.sCityCode, ' repeated in the file') END
    FROM tbl_WABulkLocationBankMapping b
    LEFT JOIN tblIPOBankMaster k ON k.sBankId = b.sBankId
    LEFT JOIN tblWACityMaster c ON c.sCityCode = b.sCityCode
    WHERE b.sTransactionId = p_sTransactionId
      AND (k.sBankId IS NULL OR c.sCityCode IS NULL
           OR (SELECT COUNT(*) FROM tbl_WABulkLocationBankMapping d WHERE d.sTransactionId = b.sTransactionId
               AND d.sBankId = b.sBankId AND d.sCityCode = b.sCityCode AND d.nMappingType = b.nMappingType) > 1)
    ORDER BY b.nBulkId;

    INSERT INTO tblWALocationBankMapping (sBankId, sCityCode, nMappingType, nStatus)
    SELECT b.sBankId, b.sCityCode, b.nMappingType, b.nStatus
    FROM tbl_WABulkLocationBankMapping b
    JOIN tblIPOBankMaster k ON k.sBankId = b.sBankId
    JOIN tblWACityMaster c ON c.sCityCode = b.sCityCode
    WHERE b.sTransactionId = p_sTransactionId
      AND (SELECT COUNT(*) FROM tbl_WABulkLocationBankMapping d WHERE d.sTransactionId = b.sTransactionId
           AND d.sBankId = b.sBankId AND d.sCityCode = b.sCityCode AND d.nMappingType = b.nMappingType) = 1
    ON DUPLICATE KEY UPDATE nStatus = VALUES(nStatus);
END //

-- T0: the rows staged by the upload; T1: the refused rows (ErrorMessage, BankCode)
CREATE OR REPLACE PROCEDURE stp_WAGetMasterBankUploadErrorLogs(IN p_sTransactionId VARCHAR(60), IN p_sEnteredBy VARCHAR(50))
BEGIN
    SELECT COUNT(*) AS nTotalRecords FROM tbl_WABulkLocationBankMapping WHERE sTransactionId = p_sTransactionId;
    SELECT sErrorMessage AS ErrorMessage, sBankCode AS BankCode FROM tblWAUploadErrorLog
    WHERE sTransactionId = p_sTransactionId ORDER BY nLogId;
END //

-- ---------------------------------------------------------------- exchange response files (J37, J38)
-- Applies the rows of tblIPOImportWork of one import to the bids. A row finds its offer by the exchange's symbol of the
-- offer (tblIPOExchange) and its bid by the application number (IPO, PI) or, for an OFS, by the bid id the exchange gave
-- before, else by UCC, quantity and price among the bids without one. Its bid line is the one with that bid id, else the one
-- of that quantity and price (or at cut-off), else the best one. A row with an error code or text was rejected by the
-- exchange: the line takes the code and the description of tblIPOExchangeErrorCode (an error text that is a known code is
-- taken as that code); a rejected new bid (action N) becomes 4 rejected. Any other row was accepted: the line takes the bid
-- id; the bid becomes 2 confirmed, or 3 cancelled for action D. Rows that find no bid go to tblIPOImportErrorLog.
CREATE OR REPLACE PROCEDURE stp_IPOApplyImportRows(IN p_sImportTransId VARCHAR(60), IN p_sKind VARCHAR(5))
BEGIN
    DECLARE v_bDone INT DEFAULT 0;
    DECLARE v_nWorkId, v_nExchange, v_nTransNo, v_nLine INT;
    DECLARE v_sSymbol, v_sAppNo, v_sUCC, v_sCPCode, v_sQty, v_sPrice, v_sBidId, v_sErrorCode VARCHAR(20);
    DECLARE v_sAction VARCHAR(5);
    DECLARE v_sErrorText, v_sDescp VARCHAR(200);
    DECLARE v_sIPOCode VARCHAR(15);
    DECLARE v_nQty, v_nPrice BIGINT;
    DECLARE v_sMessage VARCHAR(500);
    DECLARE curRows CURSOR FOR
        SELECT nWorkId, nExchange, sSymbol, sApplicationNo, sUCC, sClientCPCode, sQty, sPrice, sBidId, sActionCode, sErrorCode, sErrorText
        FROM tblIPOImportWork WHERE sImportTransId = p_sImportTransId AND sKind = p_sKind AND sResult = '' ORDER BY nWorkId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_bDone = 1;

    OPEN curRows;
    lblRows: LOOP
        FETCH curRows INTO v_nWorkId, v_nExchange, v_sSymbol, v_sAppNo, v_sUCC, v_sCPCode, v_sQty, v_sPrice, v_sBidId, v_sAction,
            v_sErrorCode, v_sErrorText;
        IF v_bDone = 1 THEN
            LEAVE lblRows;
        END IF;
        SET v_sMessage = '', v_nTransNo = NULL, v_nLine = NULL;
        SET v_nQty = IF(v_sQty REGEXP '^[0-9]+$', CAST(v_sQty AS UNSIGNED), NULL);
        SET v_nPrice = IF(v_sPrice REGEXP '^[0-9]+(\\.[0-9]+)?$', ROUND(CAST(v_sPrice AS DECIMAL(18,2)) * 100), NULL);
        IF v_sBidId = '0' THEN
            SET v_sBidId = '';
        END IF;
        SET v_sIPOCode = (SELECT sIPOCode FROM tblIPOExchange WHERE nExchangeID = v_nExchange AND sExchangeCode = v_sSymbol LIMIT 1);

        IF v_sIPOCode IS NULL THEN
            SET v_sMessage = CONCAT('Symbol ', v_sSymbol, ' not found for the exchange');
        ELSEIF p_sKind = 'OFS' THEN
            IF v_sBidId <> '' THEN
                SET v_nTransNo = (SELECT t.nTransactionNo FROM tblIPOTransaction t JOIN tblIPOBidDetails d ON d.nTransactionNo = t.nTransactionNo
                                  WHERE t.sIPOCode = v_sIPOCode AND d.sBidId = v_sBidId LIMIT 1);
            END IF;
            IF v_nTransNo IS NULL THEN
                SET v_nTransNo = (SELECT t.nTransactionNo FROM tblIPOTransaction t
                                  WHERE t.sIPOCode = v_sIPOCode AND t.sUCCCode = v_sUCC AND t.nQuantity = v_nQty AND t.nPrice = v_nPrice
                                    AND t.nBidStatus IN (1, 2)
                                    AND NOT EXISTS (SELECT 1 FROM tblIPOBidDetails d WHERE d.nTransactionNo = t.nTransactionNo AND d.sBidId NOT IN ('', '0'))
                                  ORDER BY t.nTransactionNo LIMIT 1);
            END IF;
            IF v_nTransNo IS NULL THEN
                SET v_sMessage = CONCAT('No bid of UCC ', v_sUCC, ' for ', v_sQty, ' at ', v_sPrice, ' found for the offer');
            END IF;
        ELSE
            SET v_nTransNo = (SELECT nTransactionNo FROM tblIPOTransaction WHERE sIPOCode = v_sIPOCode AND nApplicationNo = v_sAppNo LIMIT 1);
            IF v_nTransNo IS NULL THEN
                SET v_sMessage = 'Application number not found for the IPO';
            END IF;
        END IF;

        IF v_nTransNo IS NOT NULL THEN
            IF v_sBidId <> '' THEN
                SET v_nLine = (SELECT nBidLineNo FROM tblIPOBidDetails WHERE nTransactionNo = v_nTransNo AND sBidId = v_sBidId LIMIT 1);
            END IF;
            IF v_nLine IS NULL THEN
                SET v_nLine = (SELECT nBidLineNo FROM tblIPOBidDetails WHERE nTransactionNo = v_nTransNo AND nQuantity = v_nQty
                                 AND (nPrice = v_nPrice OR sBidCutOffFlag = 'Y') ORDER BY nBidLineNo LIMIT 1);
            END IF;
            IF v_nLine IS NULL THEN
                SET v_nLine = (SELECT nBestBid FROM tblIPOTransaction WHERE nTransactionNo = v_nTransNo);
            END IF;

            IF v_sErrorCode = '' AND v_sErrorText <> '' AND EXISTS (SELECT 1 FROM tblIPOExchangeErrorCode
                    WHERE nExchangeID = v_nExchange AND sErrorCode = v_sErrorText) THEN
                SET v_sErrorCode = v_sErrorText;
            END IF;
            IF v_sErrorCode <> '' OR v_sErrorText <> '' THEN
                SET v_sDescp = (SELECT sErrorDescp FROM tblIPOExchangeErrorCode WHERE nExchangeID = v_nExchange AND sErrorCode = v_sErrorCode);
                UPDATE tblIPOBidDetails SET sErrorCode = LEFT(v_sErrorCode, 10), sErrorText = COALESCE(v_sDescp, NULLIF(v_sErrorText, ''), 'Unknown error code')
                WHERE nTransactionNo = v_nTransNo AND nBidLineNo = v_nLine;
                IF v_sAction IN ('', 'N') THEN
                    UPDATE tblIPOTransaction SET nBidStatus = 4, dtModifiedDate = NOW() WHERE nTransactionNo = v_nTransNo AND nBidStatus IN (1, 2);
                END IF;
                UPDATE tblIPOImportWork SET sResult = 'R' WHERE nWorkId = v_nWorkId;
            ELSE
                UPDATE tblIPOBidDetails SET sBidId = IF(v_sBidId = '', sBidId, v_sBidId), sErrorCode = '', sErrorText = ''
                WHERE nTransactionNo = v_nTransNo AND nBidLineNo = v_nLine;
                UPDATE tblIPOTransaction SET nBidStatus = IF(v_sAction = 'D', 3, 2), dtModifiedDate = NOW()
                WHERE nTransactionNo = v_nTransNo AND nBidStatus IN (1, 2, 4);
                UPDATE tblIPOImportWork SET sResult = 'A' WHERE nWorkId = v_nWorkId;
            END IF;
        ELSE
            INSERT INTO tblIPOImportErrorLog (sImportTransId, sKind, sApplicationNo, sOrderNo, sSymbol, sClientCPCode, sUCC, sQty, sPrice, sErrorMessage)
            VALUES (p_sImportTransId, p_sKind, v_sAppNo, v_sBidId, v_sSymbol, v_sCPCode, v_sUCC, v_sQty, v_sPrice, v_sMessage);
            UPDATE tblIPOImportWork SET sResult = 'E' WHERE nWorkId = v_nWorkId;
        END IF;
    END LOOP;
    CLOSE curRows;
END //

-- BSE response file of bids: the bid id is the exchange's, the error text (failure file) its error code or text
CREATE OR REPLACE PROCEDURE stp_IPOImportBSETranstions(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sApplicationNo, sQty, sPrice, sBidId, sActionCode, sErrorText)
    SELECT sImportTransId, 'IPO', 3, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sApplicationNo, '')), TRIM(IFNULL(sQty, '')), TRIM(IFNULL(sPrice, '')),
        TRIM(IFNULL(sBidId, '')), UPPER(TRIM(IFNULL(sActionCode, ''))), TRIM(IFNULL(sErrorText, ''))
    FROM tbl_IPOBulkBSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_IPOBulkBSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'IPO');
END //

-- BSE response file of post-issue bids
CREATE OR REPLACE PROCEDURE stp_IPOImportPIBSETranstions(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sApplicationNo, sQty, sPrice, sBidId, sActionCode, sErrorText)
    SELECT sImportTransId, 'PI', 3, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sApplicationNo, '')), TRIM(IFNULL(sQty, '')), TRIM(IFNULL(sPrice, '')),
        TRIM(IFNULL(sBidId, '')), UPPER(TRIM(IFNULL(sActionCode, ''))), TRIM(IFNULL(sErrorText, ''))
    FROM tbl_IPOBulkPIBSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_IPOBulkPIBSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'PI');
END //

-- BSE OFS response file
CREATE OR REPLACE PROCEDURE stp_IPOImportOFSBSETranstions(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sUCC, sClientCPCode, sQty, sPrice, sBidId, sActionCode, sErrorText)
    SELECT sImportTransId, 'OFS', 3, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sUCCCode, '')), TRIM(IFNULL(sClientCPCode, '')), IFNULL(nQty, ''),
        IFNULL(CAST(nPrice AS DECIMAL(18,2)), ''), TRIM(IFNULL(sBidId, '')), UPPER(TRIM(IFNULL(sActionCode, ''))), TRIM(IFNULL(sErrorText, ''))
    FROM tbl_OFSBulkBSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_OFSBulkBSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'OFS');
END //

-- NSE response file of bids: the order number is the exchange's bid id, the error text (failure file) its error code or text
CREATE OR REPLACE PROCEDURE stp_IPOImportNSETranstions(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20))
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sApplicationNo, sQty, sPrice, sBidId, sActionCode, sErrorCode, sErrorText)
    SELECT sImportTransId, 'IPO', 1, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sApplicationNo, '')), TRIM(IFNULL(sQty, '')), TRIM(IFNULL(sPrice, '')),
        TRIM(IFNULL(sOrderNo, '')), UPPER(TRIM(IFNULL(sActionCode, ''))), TRIM(IFNULL(sErrorCode, '')), TRIM(IFNULL(sErrorText, ''))
    FROM tbl_IPOBulkNSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_IPOBulkNSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'IPO');
END //

-- NSE response file of post-issue bids: file type 1 carries the exchange's error code (and remarks), 4 the error text in
-- the remarks, 3 neither
CREATE OR REPLACE PROCEDURE stp_IPOImportPINSETranstions(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20), IN p_nFailSuBid INT)
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sApplicationNo, sQty, sPrice, sBidId, sActionCode, sErrorCode, sErrorText)
    SELECT sImportTransId, 'PI', 1, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sApplicationNo, '')), TRIM(IFNULL(sQty, '')), TRIM(IFNULL(sPrice, '')),
        TRIM(IFNULL(sOrderNo, '')), UPPER(TRIM(IFNULL(sActionCode, ''))), TRIM(IFNULL(sErrorCode, '')),
        IF(IFNULL(p_nFailSuBid, 0) IN (1, 4), TRIM(IFNULL(sRemarks, '')), '')
    FROM tbl_IPOBulkPINSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_IPOBulkPINSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'PI');
END //

-- NSE OFS response file: the order number is the exchange's bid id; an error code means rejected
CREATE OR REPLACE PROCEDURE stp_IPOImportOFSNSETranstions(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20))
BEGIN
    INSERT INTO tblIPOImportWork (sImportTransId, sKind, nExchange, sSymbol, sUCC, sClientCPCode, sQty, sPrice, sBidId, sErrorCode)
    SELECT sImportTransId, 'OFS', 1, TRIM(IFNULL(sSymbol, '')), TRIM(IFNULL(sUCC, '')), TRIM(IFNULL(sClientCPCode, '')), IFNULL(nQty, ''),
        IFNULL(CAST(nPrice AS DECIMAL(18,2)), ''), TRIM(IFNULL(sOrderNo, '')), TRIM(IFNULL(sErrorCode, ''))
    FROM tbl_OFSBulkNSEImportTranstions WHERE sImportTransId = p_sImportTransId AND bProcessed = 0 ORDER BY nRowId;
    UPDATE tbl_OFSBulkNSEImportTranstions SET bProcessed = 1 WHERE sImportTransId = p_sImportTransId;
    CALL stp_IPOApplyImportRows(p_sImportTransId, 'OFS');
END //

-- T0 of the error-log procedures: the rows of the import, accepted (A), rejected by the exchange (R) and not applied (E)
CREATE OR REPLACE PROCEDURE stp_IPOImportSummary(IN p_sImportTransId VARCHAR(60), IN p_sKind VARCHAR(5))
BEGIN
    SELECT COUNT(*) AS nTotalRecords, IFNULL(SUM(sResult = 'A'), 0) AS nAccepted, IFNULL(SUM(sResult = 'R'), 0) AS nRejected,
        IFNULL(SUM(sResult = 'E'), 0) AS nNotApplied
    FROM tblIPOImportWork WHERE sImportTransId = p_sImportTransId AND sKind = p_sKind;
END //

-- T0 summary; T1 the rows of a BSE or NSE bid import that were not applied (ApplicationNo, OrderNo, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_IPOGetImportTransErrorLogs(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
BEGIN
    CALL stp_IPOImportSummary(p_sImportTransId, 'IPO');
    SELECT sApplicationNo AS ApplicationNo, sOrderNo AS OrderNo, sErrorMessage AS ErrorMessage
    FROM tblIPOImportErrorLog WHERE sImportTransId = p_sImportTransId AND sKind = 'IPO' ORDER BY nLogId;
END //

-- T0 summary; T1 the rows of a post-issue import that were not applied (ApplicationNo, OrderNo, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_IPOGetPIImportTransErrorLogs(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
BEGIN
    CALL stp_IPOImportSummary(p_sImportTransId, 'PI');
    SELECT sApplicationNo AS ApplicationNo, sOrderNo AS OrderNo, sErrorMessage AS ErrorMessage
    FROM tblIPOImportErrorLog WHERE sImportTransId = p_sImportTransId AND sKind = 'PI' ORDER BY nLogId;
END //

-- T0 summary; T1 the rows of an OFS import (NSE or BSE) that were not applied, in the columns of the OFS error table (Symbol,
-- Client/CP Code, UCC, Quantity, Price, OrderNo, ErrorMessage)
CREATE OR REPLACE PROCEDURE stp_OFSGetImportTransErrorLogs(IN p_sImportTransId VARCHAR(60), IN p_sEnteredBy VARCHAR(20))
BEGIN
    CALL stp_IPOImportSummary(p_sImportTransId, 'OFS');
    SELECT sSymbol AS Symbol, sClientCPCode AS `Client/CP Code`, sUCC AS UCC, sQty AS Quantity, sPrice AS Price, sOrderNo AS OrderNo,
        sErrorMessage AS ErrorMessage
    FROM tblIPOImportErrorLog WHERE sImportTransId = p_sImportTransId AND sKind = 'OFS' ORDER BY nLogId;
END //

-- The error log of a BSE OFS import: the same as the NSE one's
CREATE OR REPLACE PROCEDURE stp_OFSGetBSEImportTransErrorLogs(IN p_sImportTransId VARCHAR(60), IN p_nUserId VARCHAR(20))
    CALL stp_OFSGetImportTransErrorLogs(p_sImportTransId, p_nUserId) //

DELIMITER ;
