-- Bids (Transaction, J26-J32): the bid table's extension, the bid lines, the bid log and the procedures that place,
-- modify, re-price, cancel and fund an IPO, FPO or OFS bid. Amounts and prices in paise, as the callers pass them.
-- nBidStatus 1 pending, 2 confirmed, 3 cancelled, 4 rejected; nPaymentMode 1 online (PowerGate), 2 cheque, 3 ASBA, 4 UPI;
-- nExchange 1 NSE, 3 BSE.

-- ---------------------------------------------------------------- the bid table (one row an application)
-- The columns of db/02_users.sql keep their meaning: nCategoryCode = the client's application category, nQuantity/nPrice/
-- bCutOffFlag = the best bid line (a copy of tblIPOBidDetails' line nBestBid), nBidAmount = the amount blocked
-- (paise, = nMarginAmount: what is blocked for an online bid), sPGRefNo = the PowerGate reference under which the funds are blocked ('' or '0' = none).
ALTER TABLE tblIPOTransaction
    ADD COLUMN IF NOT EXISTS nBidType             INT          NOT NULL DEFAULT 1  COMMENT 'the bid type the caller passes (Transaction.BidType; bulk file M=1, C=2, P=3)',
    ADD COLUMN IF NOT EXISTS nRevisionNo          INT          NOT NULL DEFAULT 0  COMMENT 'revision of the bid: 0 as placed, +1 at each modification',
    ADD COLUMN IF NOT EXISTS sBidStatus           VARCHAR(10)  NOT NULL DEFAULT 'P' COMMENT 'exchange-side state: P new (not yet at the exchange), RR modified, CR cancel requested, PIMR post-issue modification',
    ADD COLUMN IF NOT EXISTS nTotalBids           INT          NOT NULL DEFAULT 1  COMMENT 'number of bid lines (1-3) in tblIPOBidDetails',
    ADD COLUMN IF NOT EXISTS nBestBid             INT          NOT NULL DEFAULT 1  COMMENT 'line number (1-3) of the best bid line',
    ADD COLUMN IF NOT EXISTS nBestBidAmount       BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise: amount of the best bid line (quantity x price)',
    ADD COLUMN IF NOT EXISTS nMarginAmount        BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise: margin to block for the bid',
    ADD COLUMN IF NOT EXISTS nAmountToPay         BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise: payable amount (after discounts)',
    ADD COLUMN IF NOT EXISTS nExchange            INT          NOT NULL DEFAULT 1  COMMENT 'exchange of the bid: 1 NSE, 3 BSE (tblIPOExchangeMaster)',
    ADD COLUMN IF NOT EXISTS sDPId                VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'DP id of the demat account (IN... = NSDL, else CDSL)',
    ADD COLUMN IF NOT EXISTS sBeneficiaryId       VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'beneficiary (client) id at the DP',
    ADD COLUMN IF NOT EXISTS sDPName              VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'DP name (snapshot)',
    ADD COLUMN IF NOT EXISTS sDPType              VARCHAR(10)  NOT NULL DEFAULT '' COMMENT 'NSDL or CDSL (snapshot)',
    ADD COLUMN IF NOT EXISTS sRemark              VARCHAR(500) NOT NULL DEFAULT '' COMMENT 'remark entered with the bid (Transaction.Remark)',
    ADD COLUMN IF NOT EXISTS sEnteredByClientId   VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'login that entered the bid (client or admin)',
    ADD COLUMN IF NOT EXISTS sEnteredByGroupId    VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'group of that login',
    ADD COLUMN IF NOT EXISTS bAdminUser           TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = entered by a back-office user',
    ADD COLUMN IF NOT EXISTS bManualClient        TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = walk-in client (no WebAdmin login; nWAUserId NULL)',
    ADD COLUMN IF NOT EXISTS bExternalApplication TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = application number given from outside (manual form)',
    ADD COLUMN IF NOT EXISTS sFName               VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'client snapshot: first name',
    ADD COLUMN IF NOT EXISTS sLName               VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'client snapshot: last name',
    ADD COLUMN IF NOT EXISTS sPAN                 VARCHAR(10)  NOT NULL DEFAULT '' COMMENT 'client snapshot: PAN',
    ADD COLUMN IF NOT EXISTS sBranchCode          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'client snapshot: branch',
    ADD COLUMN IF NOT EXISTS sBrokerCode          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'client snapshot: broker',
    ADD COLUMN IF NOT EXISTS sSubBrokerCode       VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'client snapshot: sub-broker',
    ADD COLUMN IF NOT EXISTS sAddress1            VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'client snapshot: address',
    ADD COLUMN IF NOT EXISTS sCustodianCode       VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'client snapshot: custodian',
    ADD COLUMN IF NOT EXISTS sUCCCode             VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'client code at the exchange (UCC)',
    ADD COLUMN IF NOT EXISTS sASBALocationCode    VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'ASBA: location (city) code',
    ADD COLUMN IF NOT EXISTS sASBABankCode        VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'ASBA: SCSB bank code',
    ADD COLUMN IF NOT EXISTS sASBABranchName      VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'ASBA: branch name',
    ADD COLUMN IF NOT EXISTS sASBAAccountNumber   VARCHAR(30)  NOT NULL DEFAULT '' COMMENT 'ASBA: bank account number',
    ADD COLUMN IF NOT EXISTS sUPIId               VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'UPI id (payment mode 4)',
    ADD COLUMN IF NOT EXISTS sReferenceNo         VARCHAR(50)  NOT NULL DEFAULT '' COMMENT 'caller''s reference number (API); unique per offer when given',
    ADD COLUMN IF NOT EXISTS bParkedOrder         TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = parked: held to be sent to the exchange later',
    ADD COLUMN IF NOT EXISTS sReqProduct          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'channel that placed the bid (sInitiatedFrom)',
    ADD COLUMN IF NOT EXISTS sModifiedFrom        VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'channel of the last modification/cancellation',
    ADD COLUMN IF NOT EXISTS sModifiedBy          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'login of the last change',
    ADD COLUMN IF NOT EXISTS dtModifiedDate       DATETIME     NULL                COMMENT 'time of the last change';

-- The bid lines of an application (1 to 3). Quantity in shares; prices and amounts in paise.
CREATE TABLE IF NOT EXISTS tblIPOBidDetails (
    nTransactionNo  INT          NOT NULL COMMENT 'tblIPOTransaction.nTransactionNo',
    nBidLineNo      INT          NOT NULL COMMENT 'line 1, 2 or 3 (Quantity1/Price1 ...)',
    nQuantity       BIGINT       NOT NULL DEFAULT 0,
    nPrice          BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise (the cap price for a cut-off line)',
    sBidCutOffFlag  CHAR(1)      NOT NULL DEFAULT 'N' COMMENT 'Y = bid at cut-off',
    sBidId          VARCHAR(30)  NOT NULL DEFAULT '' COMMENT 'bid id the exchange gave ("" or "0" = not yet at the exchange)',
    sErrorText      VARCHAR(500) NOT NULL DEFAULT '' COMMENT 'exchange error text for the line',
    PRIMARY KEY (nTransactionNo, nBidLineNo)
);

-- What happened to a bid: A added, M modified, P re-priced, D delete requested (API), C cancelled, DP DP modified
CREATE TABLE IF NOT EXISTS tblIPOTransactionLog (
    nLogId          INT AUTO_INCREMENT PRIMARY KEY,
    nTransactionNo  INT          NOT NULL,
    nRevisionNo     INT          NOT NULL DEFAULT 0,
    sAction         VARCHAR(5)   NOT NULL,
    nBidStatus      INT          NOT NULL,
    nAmountToPay    BIGINT       NOT NULL DEFAULT 0,
    sPGRefNo        VARCHAR(30)  NOT NULL DEFAULT '',
    sLoginUserId    VARCHAR(20)  NOT NULL DEFAULT '',
    sLoginGroupId   VARCHAR(20)  NOT NULL DEFAULT '',
    dtLogDate       DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (nTransactionNo)
);

-- PowerGate: a block (debit of product 7) that a release has taken back, so that a bid's funds are released once
ALTER TABLE tblPGTransaction ADD COLUMN IF NOT EXISTS bReleased TINYINT(1) NOT NULL DEFAULT 0 COMMENT '1 = this debit was handed out for release (stp_GetOrderTxnDetails)';

-- PowerGate: the product that auto-allocation feeds a product from (stp_GetAutoAllocationDefault); no row = none
CREATE TABLE IF NOT EXISTS tblPGAutoAllocationDefault (
    nProductId     INT NOT NULL PRIMARY KEY,
    nFromProductId INT NOT NULL
);

-- WebAdmin: which product may feed which other product in a fund allocation, per admin user (sUser)
CREATE TABLE IF NOT EXISTS tblFundAllocConfig (
    sUser          VARCHAR(20) NOT NULL,
    nFromProductId INT         NOT NULL,
    nToProductId   INT         NOT NULL,
    PRIMARY KEY (sUser, nFromProductId, nToProductId)
);
INSERT IGNORE INTO tblFundAllocConfig VALUES ('odinuser', 1, 7), ('odinuser', 2, 7), ('odinuser', 7, 3);

DELIMITER //

-- ---------------------------------------------------------------- limits

-- Why a bid line breaks the offer's limits (NULL = within them): the market lot and minimum quantity of the offer, the
-- category's maximum lots, floor and cap price (else the offer's), amount range and cut-off permission. Price in paise.
CREATE OR REPLACE FUNCTION fnIPOBidLineError(p_sIPOCode VARCHAR(15), p_nCategory INT, p_nQuantity BIGINT, p_nPrice BIGINT, p_sCutOff CHAR(1))
    RETURNS VARCHAR(200) READS SQL DATA
BEGIN
    DECLARE v_nLot, v_nMinQty, v_nMaxLots INT DEFAULT 0;
    DECLARE v_nFloor, v_nCap, v_nMinAmt, v_nMaxAmt DECIMAL(20,2) DEFAULT NULL;
    DECLARE v_bCutOff, v_bCategory INT DEFAULT 0;
    SELECT nMarketLotBidQty, nMinimumLotBidQty, nMinPrice, nMaxPrice INTO v_nLot, v_nMinQty, v_nFloor, v_nCap
    FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode;
    SELECT 1, nMaxBidQtyInLots, IF(nMinPrice > 0, nMinPrice, v_nFloor), IF(nMaxPrice > 0, nMaxPrice, v_nCap), nMinAmt, nMaxAmt, bBidCutOffFlag
    INTO v_bCategory, v_nMaxLots, v_nFloor, v_nCap, v_nMinAmt, v_nMaxAmt, v_bCutOff
    FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nCategory;
    RETURN CASE
        WHEN IFNULL(p_nQuantity, 0) <= 0 THEN 'Bid quantity should be more than zero'
        WHEN v_nLot > 0 AND p_nQuantity MOD v_nLot <> 0 THEN CONCAT('Bid quantity should be a multiple of the market lot of ', v_nLot)
        WHEN p_nQuantity < v_nMinQty THEN CONCAT('Bid quantity should be at least ', v_nMinQty)
        WHEN v_nMaxLots > 0 AND p_nQuantity > v_nMaxLots * GREATEST(v_nLot, 1) THEN CONCAT('Bid quantity should be at most ', v_nMaxLots, ' lots')
        WHEN v_bCategory = 1 AND p_sCutOff = 'Y' AND v_bCutOff = 0 THEN 'Cut-off bids are not allowed for the category'
        WHEN IFNULL(p_nPrice, 0) <= 0 OR (v_nFloor IS NOT NULL AND p_nPrice < ROUND(v_nFloor * 100))
             OR (v_nCap IS NOT NULL AND v_nCap > 0 AND p_nPrice > ROUND(v_nCap * 100))
            THEN CONCAT('Bid price should be between Rs ', IFNULL(v_nFloor, 0), ' and Rs ', IFNULL(v_nCap, 0))
        WHEN v_nMaxAmt > 0 AND p_nQuantity * p_nPrice > v_nMaxAmt * 100 THEN CONCAT('Bid amount should be at most Rs ', v_nMaxAmt)
        WHEN v_nMinAmt > 0 AND p_nQuantity * p_nPrice < v_nMinAmt * 100 THEN CONCAT('Bid amount should be at least Rs ', v_nMinAmt)
        ELSE NULL END;
END //

-- 'Y' for a cut-off flag as the callers pass it (Y, 1, true, C), else 'N'
CREATE OR REPLACE FUNCTION fnIPOCutOff(p_sFlag VARCHAR(10)) RETURNS CHAR(1) DETERMINISTIC
    RETURN IF(UPPER(TRIM(IFNULL(p_sFlag, ''))) IN ('Y', '1', 'TRUE', 'C'), 'Y', 'N') //

-- Why the offer takes no bid now (NULL = it does): -1 not active, -2 outside the offer's or the category's bid dates
CREATE OR REPLACE FUNCTION fnIPOBidWindow(p_sIPOCode VARCHAR(15), p_nCategory INT) RETURNS INT READS SQL DATA
    RETURN CASE
        WHEN NOT EXISTS (SELECT 1 FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode AND sStatus = 'A') THEN -1
        WHEN NOT EXISTS (SELECT 1 FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode AND NOW() BETWEEN dtFirstDate AND dtLastDate)
          OR EXISTS (SELECT 1 FROM tblIPOCategoryDetails WHERE sIPOCode = p_sIPOCode AND nAppCategoryCode = p_nCategory
                     AND NOT NOW() BETWEEN dtStartDate AND dtEndDate) THEN -2
        ELSE NULL END //

-- Writes the bid lines of a bid (replacing the old ones, keeping the exchange bid ids of their line numbers), then copies
-- the best line into the bid row. Lines with no quantity are left out.
CREATE OR REPLACE PROCEDURE stp_IPOSaveBidLines(IN p_nTransactionNo INT, IN p_nQty1 BIGINT, IN p_nPrice1 BIGINT, IN p_sCut1 CHAR(1),
    IN p_nQty2 BIGINT, IN p_nPrice2 BIGINT, IN p_sCut2 CHAR(1), IN p_nQty3 BIGINT, IN p_nPrice3 BIGINT, IN p_sCut3 CHAR(1), IN p_nBestBid INT)
BEGIN
    DECLARE v_nBest INT;
    CREATE OR REPLACE TEMPORARY TABLE ttBidLines AS SELECT * FROM tblIPOBidDetails WHERE nTransactionNo = p_nTransactionNo;
    DELETE FROM tblIPOBidDetails WHERE nTransactionNo = p_nTransactionNo;
    INSERT INTO tblIPOBidDetails (nTransactionNo, nBidLineNo, nQuantity, nPrice, sBidCutOffFlag, sBidId)
    SELECT p_nTransactionNo, l.n, l.q, l.p, l.c, IFNULL(o.sBidId, '')
    FROM (SELECT 1 AS n, p_nQty1 AS q, p_nPrice1 AS p, p_sCut1 AS c
          UNION ALL SELECT 2, p_nQty2, p_nPrice2, p_sCut2
          UNION ALL SELECT 3, p_nQty3, p_nPrice3, p_sCut3) l
    LEFT JOIN ttBidLines o ON o.nBidLineNo = l.n
    WHERE IFNULL(l.q, 0) > 0;
    DROP TEMPORARY TABLE ttBidLines;
    SELECT nBidLineNo INTO v_nBest FROM tblIPOBidDetails WHERE nTransactionNo = p_nTransactionNo
    ORDER BY (nBidLineNo = p_nBestBid) DESC, nQuantity * nPrice DESC, nPrice DESC LIMIT 1;
    UPDATE tblIPOTransaction t JOIN tblIPOBidDetails l ON l.nTransactionNo = t.nTransactionNo AND l.nBidLineNo = v_nBest
    SET t.nBestBid = v_nBest, t.nQuantity = l.nQuantity, t.nPrice = l.nPrice, t.bCutOffFlag = (l.sBidCutOffFlag = 'Y'),
        t.nTotalBids = (SELECT COUNT(*) FROM tblIPOBidDetails WHERE nTransactionNo = p_nTransactionNo)
    WHERE t.nTransactionNo = p_nTransactionNo;
END //

-- ---------------------------------------------------------------- bids (Transaction)

-- How many live bids (not cancelled or rejected) the client (its WebAdmin id, or its PAN) has in the offer and category
CREATE OR REPLACE PROCEDURE stp_IPOGetNoOfTransaction(IN p_sIPOCode VARCHAR(15), IN p_sWAUserId VARCHAR(20), IN p_sPAN VARCHAR(10), IN p_nCategory INT)
BEGIN
    SELECT COUNT(*) AS nOrderCount FROM tblIPOTransaction
    WHERE sIPOCode = p_sIPOCode AND nCategoryCode = p_nCategory AND nBidStatus NOT IN (3, 4)
      AND ((IFNULL(p_sWAUserId, '') <> '' AND CAST(nWAUserId AS CHAR) = p_sWAUserId) OR (IFNULL(p_sPAN, '') <> '' AND sPAN = p_sPAN));
END //

-- How many live ASBA bids of the offer use the bank account (on a modification, the bid's own application is left out)
CREATE OR REPLACE PROCEDURE stp_IPOGetNoOfASBATransaction(IN p_sIPOCode VARCHAR(15), IN p_sBankCode VARCHAR(20), IN p_sAccountNo VARCHAR(30),
    IN p_bModification TINYINT(1), IN p_nApplicationNo BIGINT)
BEGIN
    SELECT COUNT(*) AS nOrderCount FROM tblIPOTransaction
    WHERE sIPOCode = p_sIPOCode AND nPaymentMode = 3 AND nBidStatus NOT IN (3, 4)
      AND sASBABankCode = IFNULL(p_sBankCode, '') AND sASBAAccountNumber = IFNULL(p_sAccountNo, '')
      AND NOT (IFNULL(p_bModification, 0) = 1 AND nApplicationNo = IFNULL(p_nApplicationNo, 0));
END //

-- Places a bid: header, up to 3 lines (quantity; price in paise as passed; the discounts are not kept), client snapshot;
-- the application number is the one given, else the next free one of the category's ranges (the client's group's first).
-- T0: nSuccess 0 (with nApplicationNo, nTransactionNo), -1 offer not active, -2 outside the bid dates, -3 error (the
-- application number is taken), -4 no application number left, -5 a line breaks the offer's limits (sMessage), -6 the
-- reference number is already used in the offer
CREATE OR REPLACE PROCEDURE stp_IPOAddTransaction(IN p_nWAUserId BIGINT, IN p_sUnused VARCHAR(20), IN p_nCategory INT, IN p_sDPId VARCHAR(20),
    IN p_sBeneficiaryId VARCHAR(20), IN p_nBidType INT, IN p_nApplicationNo BIGINT, IN p_sIPOCode VARCHAR(15), IN p_sEnteredByClientId VARCHAR(20),
    IN p_sEnteredByGroupId VARCHAR(20), IN p_nBestBidAmount DECIMAL(20,2), IN p_nMarginAmount DECIMAL(20,2), IN p_nPaymentMode INT,
    IN p_sPGRefNo VARCHAR(30), IN p_sChequeNo VARCHAR(16), IN p_sMICRCode VARCHAR(15), IN p_sChequeBranch VARCHAR(100),
    IN p_nPayableAmount DECIMAL(20,2), IN p_dtChequeDate DATETIME,
    IN p_nQty1 BIGINT, IN p_nPrice1 DECIMAL(20,2), IN p_nDisc1 DECIMAL(18,2), IN p_nQty2 BIGINT, IN p_nPrice2 DECIMAL(20,2), IN p_nDisc2 DECIMAL(18,2),
    IN p_nQty3 BIGINT, IN p_nPrice3 DECIMAL(20,2), IN p_nDisc3 DECIMAL(18,2), IN p_nTotalBids INT, IN p_nBestBid INT, IN p_bManualClient TINYINT(1),
    IN p_sClientId VARCHAR(20), IN p_sGroupId VARCHAR(20), IN p_sFName VARCHAR(100), IN p_sLName VARCHAR(100), IN p_sClientType VARCHAR(10),
    IN p_sBranchCode VARCHAR(20), IN p_sBrokerCode VARCHAR(20), IN p_sPAN VARCHAR(10), IN p_sSubBrokerCode VARCHAR(20), IN p_sAddress1 VARCHAR(200),
    IN p_sCustodianCode VARCHAR(20), IN p_bAdminUser TINYINT(1), IN p_bExternalApplication TINYINT(1), IN p_sUCC VARCHAR(20), IN p_nExchange INT,
    IN p_sASBALocationCode VARCHAR(20), IN p_sASBABankCode VARCHAR(20), IN p_sASBABranchName VARCHAR(100), IN p_sASBAAccountNo VARCHAR(30),
    IN p_sUPIId VARCHAR(100), IN p_sReferenceNo VARCHAR(50), IN p_sCut1 VARCHAR(10), IN p_sCut2 VARCHAR(10), IN p_sCut3 VARCHAR(10),
    IN p_bParkedOrder TINYINT(1), IN p_sRemark VARCHAR(500), IN p_sReqProduct VARCHAR(20))
proc: BEGIN
    DECLARE v_nWindow INT DEFAULT fnIPOBidWindow(p_sIPOCode, p_nCategory);
    DECLARE v_sError VARCHAR(200) DEFAULT NULL;
    DECLARE v_nApplicationNo BIGINT DEFAULT NULLIF(p_nApplicationNo, 0);
    DECLARE v_nTransactionNo INT;
    DECLARE v_nExchange INT DEFAULT IFNULL(NULLIF(p_nExchange, 0), 1);
    DECLARE v_sUCC VARCHAR(20) DEFAULT NULLIF(p_sUCC, '');
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -3 AS nSuccess, 'Error while saving the bid' AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo; END;
    IF v_nWindow IS NOT NULL THEN
        SELECT v_nWindow AS nSuccess, '' AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo;
        LEAVE proc;
    END IF;
    SET v_sError = COALESCE(fnIPOBidLineError(p_sIPOCode, p_nCategory, p_nQty1, ROUND(p_nPrice1), fnIPOCutOff(p_sCut1)),
        IF(IFNULL(p_nQty2, 0) > 0, fnIPOBidLineError(p_sIPOCode, p_nCategory, p_nQty2, ROUND(p_nPrice2), fnIPOCutOff(p_sCut2)), NULL),
        IF(IFNULL(p_nQty3, 0) > 0, fnIPOBidLineError(p_sIPOCode, p_nCategory, p_nQty3, ROUND(p_nPrice3), fnIPOCutOff(p_sCut3)), NULL));
    IF v_sError IS NOT NULL THEN
        SELECT -5 AS nSuccess, v_sError AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo;
        LEAVE proc;
    END IF;
    IF IFNULL(p_sReferenceNo, '') <> '' AND EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND sReferenceNo = p_sReferenceNo) THEN
        SELECT -6 AS nSuccess, 'Reference number already used' AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo;
        LEAVE proc;
    END IF;
    START TRANSACTION;
    IF v_nApplicationNo IS NULL THEN
        SELECT COALESCE((SELECT MAX(t.nApplicationNo) + 1 FROM tblIPOTransaction t
                         WHERE t.sIPOCode = r.sIPOCode AND t.nApplicationNo BETWEEN r.nFromApplicationNo AND r.nToApplicationNo), r.nFromApplicationNo)
        INTO v_nApplicationNo
        FROM tblIPOApplicationRange r
        WHERE r.sIPOCode = p_sIPOCode AND r.nAppCategoryCode = p_nCategory AND r.sGroupId IN ('', IFNULL(p_sGroupId, ''))
          AND COALESCE((SELECT MAX(t.nApplicationNo) + 1 FROM tblIPOTransaction t
                        WHERE t.sIPOCode = r.sIPOCode AND t.nApplicationNo BETWEEN r.nFromApplicationNo AND r.nToApplicationNo), r.nFromApplicationNo) <= r.nToApplicationNo
        ORDER BY (r.sGroupId = IFNULL(p_sGroupId, '')) DESC, r.nFromApplicationNo LIMIT 1 FOR UPDATE;
        IF v_nApplicationNo IS NULL THEN
            ROLLBACK;
            SELECT -4 AS nSuccess, 'No application number left' AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo;
            LEAVE proc;
        END IF;
    ELSEIF EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nApplicationNo = v_nApplicationNo) THEN
        ROLLBACK;
        SELECT -3 AS nSuccess, 'Application number already exists' AS sMessage, NULL AS nApplicationNo, NULL AS nTransactionNo;
        LEAVE proc;
    END IF;
    IF v_sUCC IS NULL THEN
        SELECT NULLIF(IF(v_nExchange = 3, sBSECode, sNSECode), '') INTO v_sUCC FROM tblWAClientMaster WHERE nWAUserId = p_nWAUserId;
    END IF;
    INSERT INTO tblIPOTransaction (sIPOCode, nApplicationNo, nWAUserId, sClientId, sGroupId, sClientTypeCode, nCategoryCode, nBidStatus, nPaymentMode,
        nBidAmount, sPGRefNo, sChequeNo, sChequeBankBranch, dtChequeDate, sChequeMICRNo, nBidType, nBestBidAmount, nMarginAmount, nAmountToPay,
        nExchange, sDPId, sBeneficiaryId, sDPName, sDPType, sRemark, sEnteredByClientId, sEnteredByGroupId, bAdminUser, bManualClient,
        bExternalApplication, sFName, sLName, sPAN, sBranchCode, sBrokerCode, sSubBrokerCode, sAddress1, sCustodianCode, sUCCCode,
        sASBALocationCode, sASBABankCode, sASBABranchName, sASBAAccountNumber, sUPIId, sReferenceNo, bParkedOrder, sReqProduct, sModifiedBy, dtModifiedDate)
    VALUES (p_sIPOCode, v_nApplicationNo, p_nWAUserId, IFNULL(p_sClientId, ''), IFNULL(p_sGroupId, ''), IFNULL(p_sClientType, ''), p_nCategory, 1,
        p_nPaymentMode, ROUND(IFNULL(p_nMarginAmount, 0)), IFNULL(NULLIF(p_sPGRefNo, '0'), ''), p_sChequeNo, p_sChequeBranch, p_dtChequeDate, p_sMICRCode,
        IFNULL(p_nBidType, 1), ROUND(IFNULL(p_nBestBidAmount, 0)), ROUND(IFNULL(p_nMarginAmount, 0)), ROUND(IFNULL(p_nPayableAmount, 0)),
        v_nExchange, IFNULL(p_sDPId, ''), IFNULL(p_sBeneficiaryId, ''),
        IFNULL((SELECT MAX(sDPName) FROM tblWAClientDPDetails WHERE nWAUserId = p_nWAUserId AND sDPId = p_sDPId), ''),
        IF(IFNULL(p_sDPId, '') = '', '', IF(p_sDPId LIKE 'IN%', 'NSDL', 'CDSL')), IFNULL(p_sRemark, ''),
        IFNULL(p_sEnteredByClientId, ''), IFNULL(p_sEnteredByGroupId, ''), IFNULL(p_bAdminUser, 0), IFNULL(p_bManualClient, 0),
        IFNULL(p_bExternalApplication, 0) OR IFNULL(p_nApplicationNo, 0) > 0, IFNULL(p_sFName, ''), IFNULL(p_sLName, ''), IFNULL(p_sPAN, ''),
        IFNULL(p_sBranchCode, ''), IFNULL(p_sBrokerCode, ''), IFNULL(p_sSubBrokerCode, ''), IFNULL(p_sAddress1, ''), IFNULL(p_sCustodianCode, ''),
        IFNULL(v_sUCC, ''), IFNULL(p_sASBALocationCode, ''), IFNULL(p_sASBABankCode, ''), IFNULL(p_sASBABranchName, ''), IFNULL(p_sASBAAccountNo, ''),
        IFNULL(p_sUPIId, ''), IFNULL(p_sReferenceNo, ''), IFNULL(p_bParkedOrder, 0), IFNULL(p_sReqProduct, ''), IFNULL(p_sEnteredByClientId, ''), NOW());
    SET v_nTransactionNo = LAST_INSERT_ID();
    CALL stp_IPOSaveBidLines(v_nTransactionNo, p_nQty1, ROUND(p_nPrice1), fnIPOCutOff(p_sCut1),
        p_nQty2, ROUND(p_nPrice2), fnIPOCutOff(p_sCut2), p_nQty3, ROUND(p_nPrice3), fnIPOCutOff(p_sCut3), p_nBestBid);
    INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId, sLoginGroupId)
    SELECT nTransactionNo, nRevisionNo, 'A', nBidStatus, nBidAmount, sPGRefNo, sEnteredByClientId, sEnteredByGroupId
    FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
    COMMIT;
    SELECT 0 AS nSuccess, '' AS sMessage, v_nApplicationNo AS nApplicationNo, v_nTransactionNo AS nTransactionNo;
END //

-- Modifies a pending bid (lines, amounts, payment, client details; the discounts, upward flag, free client details, RR
-- flag and bid reference numbers passed are not kept); the revision goes up by one and a bid that the exchange already
-- holds is marked RR. T0: nSuccess 0 (with nTransactionNo, nApplicationNo, nRevisionNo), -1 offer not
-- active, -2 outside the bid dates, -3 error, -4 the bid is no longer pending, -5 no such bid, -6 the reference number is
-- used by another bid, -7 a line breaks the offer's limits (sMessage), -8 the category does not allow the change (sMessage)
CREATE OR REPLACE PROCEDURE stp_IPOUpdateTransaction(IN p_sTransactionNo VARCHAR(20), IN p_sIPOCode VARCHAR(15), IN p_nBidType INT,
    IN p_nBestBidAmount DECIMAL(20,2), IN p_nMarginAmount DECIMAL(20,2), IN p_nPaymentMode INT, IN p_sPGRefNo VARCHAR(30),
    IN p_sChequeNo VARCHAR(16), IN p_sMICRCode VARCHAR(15), IN p_sChequeBranch VARCHAR(100), IN p_nPayableAmount DECIMAL(20,2), IN p_dtChequeDate DATETIME,
    IN p_nQty1 BIGINT, IN p_nPrice1 DECIMAL(20,2), IN p_nDisc1 DECIMAL(18,2), IN p_nQty2 BIGINT, IN p_nPrice2 DECIMAL(20,2), IN p_nDisc2 DECIMAL(18,2),
    IN p_nQty3 BIGINT, IN p_nPrice3 DECIMAL(20,2), IN p_nDisc3 DECIMAL(18,2), IN p_sEnteredByClientId VARCHAR(20), IN p_sEnteredByGroupId VARCHAR(20),
    IN p_nTotalBids INT, IN p_nBestBid INT, IN p_bAdminUser TINYINT(1), IN p_bUpwardModification TINYINT(1), IN p_sUCC VARCHAR(20), IN p_nExchange INT,
    IN p_sPAN VARCHAR(10), IN p_sBeneficiaryId VARCHAR(20), IN p_sClientType VARCHAR(10), IN p_sClientDetails VARCHAR(500), IN p_sRRFlag VARCHAR(5),
    IN p_sASBALocationCode VARCHAR(20), IN p_sASBABankCode VARCHAR(20), IN p_sASBABranchName VARCHAR(100), IN p_sASBAAccountNo VARCHAR(30),
    IN p_sUPIId VARCHAR(100), IN p_sReferenceNo VARCHAR(50), IN p_sCut1 VARCHAR(10), IN p_sCut2 VARCHAR(10), IN p_sCut3 VARCHAR(10),
    IN p_nRef1 BIGINT, IN p_nRef2 BIGINT, IN p_nRef3 BIGINT, IN p_bParkedOrder TINYINT(1), IN p_sRemark VARCHAR(500), IN p_sReqProduct VARCHAR(20))
proc: BEGIN
    DECLARE v_nTransactionNo INT DEFAULT NULL;
    DECLARE v_nCategory, v_nStatus, v_nWindow INT;
    DECLARE v_sError VARCHAR(200) DEFAULT NULL;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -3 AS nSuccess, 'Error while modifying the bid' AS sMessage; END;
    SELECT nTransactionNo, nCategoryCode, nBidStatus INTO v_nTransactionNo, v_nCategory, v_nStatus FROM tblIPOTransaction
    WHERE CAST(nTransactionNo AS CHAR) = p_sTransactionNo AND (IFNULL(p_sIPOCode, '') = '' OR sIPOCode = p_sIPOCode);
    IF v_nTransactionNo IS NULL THEN
        SELECT -5 AS nSuccess, 'No such bid' AS sMessage;
        LEAVE proc;
    END IF;
    IF v_nStatus <> 1 THEN
        SELECT -4 AS nSuccess, 'The bid is no longer pending' AS sMessage;
        LEAVE proc;
    END IF;
    SET v_nWindow = fnIPOBidWindow(p_sIPOCode, v_nCategory);
    IF v_nWindow IS NOT NULL THEN
        SELECT v_nWindow AS nSuccess, '' AS sMessage;
        LEAVE proc;
    END IF;
    IF IFNULL(p_sReferenceNo, '') <> '' AND EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode
                                                    AND sReferenceNo = p_sReferenceNo AND nTransactionNo <> v_nTransactionNo) THEN
        SELECT -6 AS nSuccess, 'Reference number already used' AS sMessage;
        LEAVE proc;
    END IF;
    SET v_sError = COALESCE(fnIPOBidLineError(p_sIPOCode, v_nCategory, p_nQty1, ROUND(p_nPrice1), fnIPOCutOff(p_sCut1)),
        IF(IFNULL(p_nQty2, 0) > 0, fnIPOBidLineError(p_sIPOCode, v_nCategory, p_nQty2, ROUND(p_nPrice2), fnIPOCutOff(p_sCut2)), NULL),
        IF(IFNULL(p_nQty3, 0) > 0, fnIPOBidLineError(p_sIPOCode, v_nCategory, p_nQty3, ROUND(p_nPrice3), fnIPOCutOff(p_sCut3)), NULL));
    IF v_sError IS NOT NULL THEN
        SELECT -7 AS nSuccess, v_sError AS sMessage;
        LEAVE proc;
    END IF;
    -- the category's modification flags: 3 = not allowed
    SELECT CASE
        WHEN c.nBidModifyFlag = 3 THEN 'Bid modification is not allowed for the category'
        WHEN c.nBidQtyModifyFlag = 3 AND EXISTS (SELECT 1 FROM (SELECT 1 AS n, p_nQty1 AS q UNION ALL SELECT 2, p_nQty2 UNION ALL SELECT 3, p_nQty3) l
              LEFT JOIN tblIPOBidDetails b ON b.nTransactionNo = v_nTransactionNo AND b.nBidLineNo = l.n
              WHERE IFNULL(b.nQuantity, 0) <> IFNULL(l.q, 0)) THEN 'Quantity modification is not allowed for the category'
        WHEN c.nPriceModifyFlag = 3 AND EXISTS (SELECT 1 FROM (SELECT 1 AS n, p_nQty1 AS q, ROUND(p_nPrice1) AS p UNION ALL SELECT 2, p_nQty2, ROUND(p_nPrice2)
              UNION ALL SELECT 3, p_nQty3, ROUND(p_nPrice3)) l JOIN tblIPOBidDetails b ON b.nTransactionNo = v_nTransactionNo AND b.nBidLineNo = l.n
              WHERE IFNULL(l.q, 0) > 0 AND b.nPrice <> l.p) THEN 'Price modification is not allowed for the category'
        ELSE NULL END INTO v_sError
    FROM tblIPOCategoryDetails c WHERE c.sIPOCode = p_sIPOCode AND c.nAppCategoryCode = v_nCategory;
    IF v_sError IS NOT NULL THEN
        SELECT -8 AS nSuccess, v_sError AS sMessage;
        LEAVE proc;
    END IF;
    START TRANSACTION;
    UPDATE tblIPOTransaction SET nBidType = IFNULL(p_nBidType, nBidType), nBestBidAmount = ROUND(IFNULL(p_nBestBidAmount, 0)),
        nMarginAmount = ROUND(IFNULL(p_nMarginAmount, 0)), nBidAmount = ROUND(IFNULL(p_nMarginAmount, 0)), nAmountToPay = ROUND(IFNULL(p_nPayableAmount, 0)),
        nPaymentMode = IFNULL(p_nPaymentMode, nPaymentMode),
        sPGRefNo = IF(IFNULL(p_nPaymentMode, nPaymentMode) = 1, IFNULL(NULLIF(p_sPGRefNo, '0'), ''), ''),
        sChequeNo = p_sChequeNo, sChequeMICRNo = p_sMICRCode, sChequeBankBranch = p_sChequeBranch, dtChequeDate = p_dtChequeDate,
        sModifiedBy = IFNULL(p_sEnteredByClientId, ''), bAdminUser = IFNULL(p_bAdminUser, bAdminUser),
        sUCCCode = IFNULL(NULLIF(p_sUCC, ''), sUCCCode), nExchange = IFNULL(NULLIF(p_nExchange, 0), nExchange), sPAN = IFNULL(NULLIF(p_sPAN, ''), sPAN),
        sBeneficiaryId = IFNULL(NULLIF(p_sBeneficiaryId, ''), sBeneficiaryId), sClientTypeCode = IFNULL(NULLIF(p_sClientType, ''), sClientTypeCode),
        sASBALocationCode = IFNULL(p_sASBALocationCode, ''),
        sASBABankCode = IFNULL(p_sASBABankCode, ''), sASBABranchName = IFNULL(p_sASBABranchName, ''), sASBAAccountNumber = IFNULL(p_sASBAAccountNo, ''),
        sUPIId = IFNULL(p_sUPIId, ''), sReferenceNo = IFNULL(NULLIF(p_sReferenceNo, ''), sReferenceNo), bParkedOrder = IFNULL(p_bParkedOrder, 0),
        sRemark = IFNULL(p_sRemark, sRemark), sModifiedFrom = IFNULL(p_sReqProduct, ''), nRevisionNo = nRevisionNo + 1,
        sBidStatus = IF(sBidStatus = 'P', 'P', 'RR'), dtModifiedDate = NOW()
    WHERE nTransactionNo = v_nTransactionNo;
    CALL stp_IPOSaveBidLines(v_nTransactionNo, p_nQty1, ROUND(p_nPrice1), fnIPOCutOff(p_sCut1),
        p_nQty2, ROUND(p_nPrice2), fnIPOCutOff(p_sCut2), p_nQty3, ROUND(p_nPrice3), fnIPOCutOff(p_sCut3), p_nBestBid);
    INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId, sLoginGroupId)
    SELECT nTransactionNo, nRevisionNo, 'M', nBidStatus, nBidAmount, sPGRefNo, IFNULL(p_sEnteredByClientId, ''), IFNULL(p_sEnteredByGroupId, '')
    FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
    COMMIT;
    SELECT 0 AS nSuccess, '' AS sMessage, nTransactionNo, nApplicationNo, nRevisionNo FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
END //

-- Re-prices a pending bid (a cap-price change): its cut-off lines (else its best line) take the new price (paise), the
-- amounts and the new PowerGate reference are stored. No result.
CREATE OR REPLACE PROCEDURE stp_IPOUpdatePriceDetails(IN p_sTransactionNo VARCHAR(20), IN p_sPGRefNo VARCHAR(30), IN p_sNewPrice VARCHAR(20),
    IN p_nPayableAmount DECIMAL(20,2), IN p_nBestBidAmount DECIMAL(20,2), IN p_nMarginAmount DECIMAL(20,2))
BEGIN
    DECLARE v_nTransactionNo INT DEFAULT NULL;
    DECLARE v_nPrice BIGINT DEFAULT ROUND(CAST(p_sNewPrice AS DECIMAL(20,2)));
    SELECT nTransactionNo INTO v_nTransactionNo FROM tblIPOTransaction WHERE CAST(nTransactionNo AS CHAR) = p_sTransactionNo AND nBidStatus = 1;
    IF v_nTransactionNo IS NOT NULL THEN
        UPDATE tblIPOBidDetails b JOIN tblIPOTransaction t ON t.nTransactionNo = b.nTransactionNo
        SET b.nPrice = v_nPrice
        WHERE b.nTransactionNo = v_nTransactionNo
          AND (b.sBidCutOffFlag = 'Y' OR (b.nBidLineNo = t.nBestBid AND NOT EXISTS (SELECT 1 FROM tblIPOBidDetails c
               WHERE c.nTransactionNo = v_nTransactionNo AND c.sBidCutOffFlag = 'Y')));
        UPDATE tblIPOTransaction t JOIN tblIPOBidDetails b ON b.nTransactionNo = t.nTransactionNo AND b.nBidLineNo = t.nBestBid
        SET t.nPrice = b.nPrice, t.nAmountToPay = ROUND(IFNULL(p_nPayableAmount, t.nAmountToPay)), t.nBestBidAmount = ROUND(IFNULL(p_nBestBidAmount, t.nBestBidAmount)),
            t.nMarginAmount = ROUND(IFNULL(p_nMarginAmount, t.nMarginAmount)), t.nBidAmount = ROUND(IFNULL(p_nMarginAmount, t.nBidAmount)),
            t.sPGRefNo = IF(t.nPaymentMode = 1, IFNULL(NULLIF(p_sPGRefNo, '0'), ''), t.sPGRefNo), t.dtModifiedDate = NOW()
        WHERE t.nTransactionNo = v_nTransactionNo;
        INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo)
        SELECT nTransactionNo, nRevisionNo, 'P', nBidStatus, nBidAmount, sPGRefNo FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
    END IF;
END //

-- Cancels bids from the back office. p_sCancelIPO: the bids' transaction numbers, comma-separated. A client login may cancel
-- only its own bids (or those it entered); an admin any; only pending bids are cancelled, and not where the category forbids
-- cancellation (nBidCancellation 3) unless by an admin. T0 a row a bid: nSuccess 1 cancelled / 0 not (sMessage), the bid's
-- nTransactionNo, nApplicationNo, sIPOCode, nPaymentMode, sClientId, sGroupId, nPGRefNo and sStatus ('P' = it was pending:
-- its online funds are to be released)
CREATE OR REPLACE PROCEDURE stp_IPODeleteTransaction(IN p_sCancelIPO TEXT, IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20), IN p_bAdmin TINYINT(1))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_sList TEXT DEFAULT REPLACE(IFNULL(p_sCancelIPO, ''), ' ', '');
    DECLARE v_sItem VARCHAR(20);
    DECLARE v_nTransactionNo INT;
    DECLARE v_sMessage VARCHAR(100);
    CREATE OR REPLACE TEMPORARY TABLE ttCancelResult (nTransactionNo INT, nApplicationNo BIGINT, sIPOCode VARCHAR(15), nSuccess INT, sMessage VARCHAR(100),
        nPaymentMode INT, sStatus VARCHAR(5), sClientId VARCHAR(20), sGroupId VARCHAR(20), nPGRefNo VARCHAR(30));
    WHILE v_sList <> '' AND fnIPOField(v_sList, ',', i) IS NOT NULL DO
        SET v_sItem = fnIPOField(v_sList, ',', i);
        SET v_nTransactionNo = NULL;
        SELECT t.nTransactionNo, CASE
                WHEN IFNULL(p_bAdmin, 0) = 0 AND IFNULL(p_sLoginUserId, '') NOT IN (t.sClientId, t.sEnteredByClientId) THEN 'The bid is not the client''s'
                WHEN t.nBidStatus <> 1 THEN 'The bid is no longer pending'
                WHEN IFNULL(p_bAdmin, 0) = 0 AND c.nBidCancellation = 3 THEN 'Bid cancellation is not allowed for the category'
                ELSE NULL END
        INTO v_nTransactionNo, v_sMessage
        FROM tblIPOTransaction t LEFT JOIN tblIPOCategoryDetails c ON c.sIPOCode = t.sIPOCode AND c.nAppCategoryCode = t.nCategoryCode
        WHERE CAST(t.nTransactionNo AS CHAR) = v_sItem;
        IF v_nTransactionNo IS NULL THEN
            INSERT INTO ttCancelResult (nTransactionNo, nSuccess, sMessage) VALUES (NULLIF(v_sItem, '') + 0, 0, 'No such bid');
        ELSE
            INSERT INTO ttCancelResult
            SELECT nTransactionNo, nApplicationNo, sIPOCode, IF(v_sMessage IS NULL, 1, 0), IFNULL(v_sMessage, 'Bid cancelled'), nPaymentMode,
                   IF(nBidStatus = 1, 'P', CAST(nBidStatus AS CHAR)), sClientId, sGroupId, sPGRefNo
            FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
            IF v_sMessage IS NULL THEN
                UPDATE tblIPOTransaction SET nBidStatus = 3, sModifiedBy = IFNULL(p_sLoginUserId, ''), dtModifiedDate = NOW(),
                    sBidStatus = IF(EXISTS (SELECT 1 FROM tblIPOBidDetails WHERE nTransactionNo = v_nTransactionNo AND sBidId NOT IN ('', '0')), 'CR', sBidStatus)
                WHERE nTransactionNo = v_nTransactionNo;
                INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId, sLoginGroupId)
                SELECT nTransactionNo, nRevisionNo, 'C', nBidStatus, nBidAmount, sPGRefNo, IFNULL(p_sLoginUserId, ''), IFNULL(p_sLoginGroupId, '')
                FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
            END IF;
        END IF;
        SET i = i + 1;
    END WHILE;
    SELECT * FROM ttCancelResult;
    DROP TEMPORARY TABLE ttCancelResult;
END //

-- An application number given from outside (a walk-in form): nOfferType of the offer and nResult 0 free (or none given),
-- -1 inside a range that the offer assigns itself, -2 already used in the offer (or no such offer)
CREATE OR REPLACE PROCEDURE stp_IPOCheckManualApplicationNo(IN p_nApplicationNo BIGINT, IN p_sIPOCode VARCHAR(15))
BEGIN
    SELECT IFNULL((SELECT nOfferType FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode), 0) AS nOfferType,
        CASE WHEN IFNULL(p_nApplicationNo, 0) = 0 THEN 0
             WHEN NOT EXISTS (SELECT 1 FROM tblIPOMaster WHERE sIPOCode = p_sIPOCode) THEN -2
             WHEN EXISTS (SELECT 1 FROM tblIPOApplicationRange WHERE sIPOCode = p_sIPOCode
                          AND p_nApplicationNo BETWEEN nFromApplicationNo AND nToApplicationNo) THEN -1
             WHEN EXISTS (SELECT 1 FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nApplicationNo = p_nApplicationNo) THEN -2
             ELSE 0 END AS nResult;
END //

-- The category of the offer when it allows walk-in bids to be revised (nWalkinRevisionAllowed 1); no row = not allowed
CREATE OR REPLACE PROCEDURE stp_IPOGetWalkinModificationRevisionFlag(IN p_sIPOCode VARCHAR(15), IN p_sAppCategoryCode VARCHAR(10))
BEGIN
    SELECT sIPOCode, nAppCategoryCode, nWalkinModifyAllowed, nWalkinRevisionAllowed FROM tblIPOCategoryDetails
    WHERE sIPOCode = p_sIPOCode AND CAST(nAppCategoryCode AS CHAR) = p_sAppCategoryCode AND nWalkinRevisionAllowed = 1;
END //

-- One bid by application number: T0 a row a bid line (amounts and prices in paise), T1 the client (the bid's snapshot,
-- with the ODIN flag and addresses of the client's record)
CREATE OR REPLACE PROCEDURE stp_IPOGetBidDetails(IN p_sApplicationNo VARCHAR(20), IN p_sIPOCode VARCHAR(15))
BEGIN
    DECLARE v_nTransactionNo INT DEFAULT NULL;
    SELECT nTransactionNo INTO v_nTransactionNo FROM tblIPOTransaction
    WHERE CAST(nApplicationNo AS CHAR) = p_sApplicationNo AND sIPOCode = p_sIPOCode;
    SELECT t.nTransactionNo, t.nApplicationNo, t.sIPOCode, t.nBidType, t.nBestBidAmount, t.nMarginAmount, t.nAmountToPay, t.nRevisionNo,
        t.sBidStatus, t.nBidStatus, t.nExchange, b.nBidLineNo, b.nQuantity, b.nPrice, b.sBidCutOffFlag, b.sBidId,
        t.nPaymentMode, t.sPGRefNo AS nPGRefNo, t.sChequeNo, t.sChequeMICRNo, t.dtChequeDate, t.sChequeBankBranch, t.sChequeBankBranch1,
        t.sASBALocationCode, t.sASBABankCode, t.sASBABranchName, t.sASBAAccountNumber, t.sUPIId, t.sReferenceNo,
        t.sBeneficiaryId, t.sRemark, t.sDPId, t.sDPName, t.sDPType, t.sUCCCode, t.sClientTypeCode, t.nCategoryCode AS nClientIPOCategory,
        t.bManualClient, t.bExternalApplication, t.bParkedOrder
    FROM tblIPOTransaction t JOIN tblIPOBidDetails b ON b.nTransactionNo = t.nTransactionNo
    WHERE t.nTransactionNo = v_nTransactionNo ORDER BY b.nBidLineNo;
    SELECT t.sClientId AS sLoginUserId, t.sGroupId AS sLoginGroupId, t.nWAUserId, t.sFName, t.sLName, t.sBrokerCode, t.sAddress1,
        IFNULL(c.sAddress2, '') AS sAddress2, IFNULL(c.sAddress3, '') AS sAddress3, t.sSubBrokerCode, t.sCustodianCode,
        IFNULL(c.bODINUser, 0) AS bODINUser, t.sPAN
    FROM tblIPOTransaction t LEFT JOIN tblWAClientMaster c ON c.nWAUserId = t.nWAUserId
    WHERE t.nTransactionNo = v_nTransactionNo;
END //

-- Changes the demat account of a bid. nSuccess 0 done, -1 no such bid, -2 no DP or beneficiary id given
CREATE OR REPLACE PROCEDURE stp_IPOSaveDPModification(IN p_sDPId VARCHAR(20), IN p_sBeneficiaryId VARCHAR(20), IN p_nApplicationNo BIGINT, IN p_sIPOCode VARCHAR(15))
BEGIN
    DECLARE v_nTransactionNo INT DEFAULT NULL;
    SELECT nTransactionNo INTO v_nTransactionNo FROM tblIPOTransaction WHERE sIPOCode = p_sIPOCode AND nApplicationNo = p_nApplicationNo;
    IF v_nTransactionNo IS NULL THEN
        SELECT -1 AS nSuccess;
    ELSEIF IFNULL(p_sDPId, '') = '' OR IFNULL(p_sBeneficiaryId, '') = '' THEN
        SELECT -2 AS nSuccess;
    ELSE
        -- after the offer has closed the bid goes to the exchange again as a post-issue modification (PIMR), live again if the
        -- exchange had rejected it (the caller funds a post-issue rejected bid again)
        UPDATE tblIPOTransaction t JOIN tblIPOMaster m ON m.sIPOCode = t.sIPOCode
        SET t.sDPId = p_sDPId, t.sBeneficiaryId = p_sBeneficiaryId, t.sDPType = IF(p_sDPId LIKE 'IN%', 'NSDL', 'CDSL'),
            t.sDPName = IFNULL((SELECT MAX(d.sDPName) FROM tblWAClientDPDetails d WHERE d.nWAUserId = t.nWAUserId AND d.sDPId = p_sDPId), ''),
            t.nBidStatus = IF(m.dtLastDate < NOW() AND t.nBidStatus = 4, 1, t.nBidStatus),
            t.sBidStatus = IF(m.dtLastDate < NOW(), 'PIMR', t.sBidStatus), t.dtModifiedDate = NOW()
        WHERE t.nTransactionNo = v_nTransactionNo;
        INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo)
        SELECT nTransactionNo, nRevisionNo, 'DP', nBidStatus, nBidAmount, sPGRefNo FROM tblIPOTransaction WHERE nTransactionNo = v_nTransactionNo;
        SELECT 0 AS nSuccess;
    END IF;
END //

-- Moves a bid's block to a new PowerGate reference (after a fund reversal). The application number comes first. No result.
CREATE OR REPLACE PROCEDURE stp_UpdatePGReference(IN p_sApplicationNo VARCHAR(20), IN p_sIPOCode VARCHAR(15), IN p_sPGRefNo VARCHAR(30))
    UPDATE tblIPOTransaction SET sPGRefNo = IFNULL(p_sPGRefNo, ''), dtModifiedDate = NOW()
    WHERE sIPOCode = p_sIPOCode AND CAST(nApplicationNo AS CHAR) = p_sApplicationNo //

-- The same for an OFS bid found by its client code (UCC), quantity and price (paise). No result.
CREATE OR REPLACE PROCEDURE stp_UpdatePGReferenceOFS(IN p_sUCCCode VARCHAR(20), IN p_nQty BIGINT, IN p_nPrice DECIMAL(20,2), IN p_sIPOCode VARCHAR(15), IN p_sPGRefNo VARCHAR(30))
    UPDATE tblIPOTransaction SET sPGRefNo = IFNULL(p_sPGRefNo, ''), dtModifiedDate = NOW()
    WHERE sIPOCode = p_sIPOCode AND sUCCCode = p_sUCCCode AND nQuantity = p_nQty AND nPrice = ROUND(p_nPrice) AND nPaymentMode = 1 //

-- The bids of a fund reversal after the exchange's or registrar's statuses. p_sData: comma-separated items
-- "sIPOCode|nApplicationNo|sStatus" with sStatus C cancelled, REJ rejected, PIR post-issue rejection (these three also set
-- the bid cancelled 3 / rejected 4), RREJ a revision rejected (its block goes back to the previous revision's amount),
-- M a modification to fund (release and block again at the bid's amount). p_sExchangeId: the exchange (NULL/'' = any).
-- T0 a row a bid found: nPaymentMode, sStatus, bModification ('true' when the bid was revised), sIPOCode, nApplicationNo, sClientId,
-- sGroupId, nPGRefNo, nPreAmount (the previous revision's blocked amount, paise), nAmount (the blocked amount, paise)
CREATE OR REPLACE PROCEDURE stp_IPOPGFundReverse(IN p_sData TEXT, IN p_sExchangeId VARCHAR(5))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_sList TEXT DEFAULT REPLACE(IFNULL(p_sData, ''), ' ', '');
    DECLARE v_sItem VARCHAR(100);
    CREATE OR REPLACE TEMPORARY TABLE ttFundReverse (sIPOCode VARCHAR(15), nApplicationNo BIGINT, sStatus VARCHAR(5));
    WHILE v_sList <> '' AND fnIPOField(v_sList, ',', i) IS NOT NULL DO
        SET v_sItem = fnIPOField(v_sList, ',', i);
        INSERT INTO ttFundReverse VALUES (fnIPOField(v_sItem, '|', 1), fnIPOField(v_sItem, '|', 2) + 0, UPPER(fnIPOField(v_sItem, '|', 3)));
        SET i = i + 1;
    END WHILE;
    CREATE OR REPLACE TEMPORARY TABLE ttFundReverseBids AS
    SELECT t.nTransactionNo, t.nPaymentMode, r.sStatus, IF(t.nRevisionNo > 0, 'true', 'false') AS bModification, t.sIPOCode, t.nApplicationNo,
        t.sClientId, t.sGroupId, t.sPGRefNo AS nPGRefNo,
        IFNULL((SELECT l.nAmountToPay FROM tblIPOTransactionLog l WHERE l.nTransactionNo = t.nTransactionNo AND l.sAction IN ('A', 'M', 'P')
                AND l.nRevisionNo < t.nRevisionNo ORDER BY l.nRevisionNo DESC, l.nLogId DESC LIMIT 1), t.nBidAmount) AS nPreAmount,
        t.nBidAmount AS nAmount
    FROM ttFundReverse r JOIN tblIPOTransaction t ON t.sIPOCode = r.sIPOCode AND t.nApplicationNo = r.nApplicationNo
    WHERE IFNULL(p_sExchangeId, '') = '' OR CAST(t.nExchange AS CHAR) = p_sExchangeId;
    UPDATE tblIPOTransaction t JOIN ttFundReverseBids r ON r.nTransactionNo = t.nTransactionNo
    SET t.nBidStatus = IF(r.sStatus = 'C', 3, 4), t.dtModifiedDate = NOW()
    WHERE r.sStatus IN ('C', 'REJ', 'PIR');
    SELECT nPaymentMode, sStatus, bModification, sIPOCode, nApplicationNo, sClientId, sGroupId, nPGRefNo, nPreAmount, nAmount FROM ttFundReverseBids;
    DROP TEMPORARY TABLE ttFundReverse;
    DROP TEMPORARY TABLE ttFundReverseBids;
END //

-- The same for OFS bids at BSE, found by client code, quantity and price: items "sIPOCode|sUCCCode|nQty|nPrice(paise)|sStatus".
-- T0 as stp_IPOPGFundReverse, with sUCCCode, nQty and nPrice
CREATE OR REPLACE PROCEDURE stp_OFSPGFundReverse(IN p_sData TEXT, IN p_sExchangeId VARCHAR(5))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE v_sList TEXT DEFAULT REPLACE(IFNULL(p_sData, ''), ' ', '');
    DECLARE v_sItem VARCHAR(100);
    CREATE OR REPLACE TEMPORARY TABLE ttFundReverse (sIPOCode VARCHAR(15), sUCCCode VARCHAR(20), nQty BIGINT, nPrice BIGINT, sStatus VARCHAR(5));
    WHILE v_sList <> '' AND fnIPOField(v_sList, ',', i) IS NOT NULL DO
        SET v_sItem = fnIPOField(v_sList, ',', i);
        INSERT INTO ttFundReverse VALUES (fnIPOField(v_sItem, '|', 1), fnIPOField(v_sItem, '|', 2), fnIPOField(v_sItem, '|', 3) + 0,
            ROUND(fnIPOField(v_sItem, '|', 4) + 0), UPPER(fnIPOField(v_sItem, '|', 5)));
        SET i = i + 1;
    END WHILE;
    CREATE OR REPLACE TEMPORARY TABLE ttFundReverseBids AS
    SELECT t.nTransactionNo, t.nPaymentMode, r.sStatus, IF(t.nRevisionNo > 0, 'true', 'false') AS bModification, t.sIPOCode, t.nApplicationNo,
        t.sUCCCode, t.nQuantity AS nQty, t.nPrice, t.sClientId, t.sGroupId, t.sPGRefNo AS nPGRefNo,
        IFNULL((SELECT l.nAmountToPay FROM tblIPOTransactionLog l WHERE l.nTransactionNo = t.nTransactionNo AND l.sAction IN ('A', 'M', 'P')
                AND l.nRevisionNo < t.nRevisionNo ORDER BY l.nRevisionNo DESC, l.nLogId DESC LIMIT 1), t.nBidAmount) AS nPreAmount,
        t.nBidAmount AS nAmount
    FROM ttFundReverse r JOIN tblIPOTransaction t ON t.sIPOCode = r.sIPOCode AND t.sUCCCode = r.sUCCCode AND t.nQuantity = r.nQty AND t.nPrice = r.nPrice
    WHERE t.nBidStatus NOT IN (3, 4) AND (IFNULL(p_sExchangeId, '') = '' OR CAST(t.nExchange AS CHAR) = p_sExchangeId);
    UPDATE tblIPOTransaction t JOIN ttFundReverseBids r ON r.nTransactionNo = t.nTransactionNo
    SET t.nBidStatus = IF(r.sStatus = 'C', 3, 4), t.dtModifiedDate = NOW()
    WHERE r.sStatus IN ('C', 'REJ', 'PIR');
    SELECT nPaymentMode, sStatus, bModification, sIPOCode, nApplicationNo, sUCCCode, nQty, nPrice, sClientId, sGroupId, nPGRefNo, nPreAmount, nAmount
    FROM ttFundReverseBids;
    DROP TEMPORARY TABLE ttFundReverse;
    DROP TEMPORARY TABLE ttFundReverseBids;
END //

-- ---------------------------------------------------------------- API cancellation

-- Cancels a pending bid of the login (API). T0: nSuccess 1 cancelled / 0 not, sMessage
CREATE OR REPLACE PROCEDURE stp_IPOCancelTransaction(IN p_nTransactionNo INT, IN p_sLoginUserId VARCHAR(20), IN p_sLoginGroupId VARCHAR(20))
BEGIN
    UPDATE tblIPOTransaction SET nBidStatus = 3, sModifiedBy = IFNULL(p_sLoginUserId, ''), dtModifiedDate = NOW(),
        sBidStatus = IF(EXISTS (SELECT 1 FROM tblIPOBidDetails b WHERE b.nTransactionNo = p_nTransactionNo AND b.sBidId NOT IN ('', '0')), 'CR', sBidStatus)
    WHERE nTransactionNo = p_nTransactionNo AND nBidStatus = 1 AND IFNULL(p_sLoginUserId, '') IN (sClientId, sEnteredByClientId);
    IF ROW_COUNT() > 0 THEN
        INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId, sLoginGroupId)
        SELECT nTransactionNo, nRevisionNo, 'C', nBidStatus, nBidAmount, sPGRefNo, IFNULL(p_sLoginUserId, ''), IFNULL(p_sLoginGroupId, '')
        FROM tblIPOTransaction WHERE nTransactionNo = p_nTransactionNo;
        SELECT 1 AS nSuccess, 'Bid cancelled' AS sMessage;
    ELSE
        SELECT 0 AS nSuccess, 'No pending bid of the client with this transaction number' AS sMessage;
    END IF;
END //

-- Logs a delete request (API) for a pending bid of the login (no login = any). T0: nSuccess 1 / 0, sMessage;
-- T1 a row a bid line: sBidId ('' = not at the exchange), nRevisionNo, sClientTypeCode, nExchange, nApplicationNo, sDPId,
-- sBeneficiaryId, nPaymentMode, sUPIId, nQuantity, nPrice (paise), sBidCutOffFlag; T2: the offer's symbol at the bid's exchange
CREATE OR REPLACE PROCEDURE stp_IPOWriteDeleteTransactionLogs(IN p_nTransactionNo INT, IN p_sUserId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    DECLARE v_sMessage VARCHAR(100) DEFAULT NULL;
    SELECT CASE WHEN IFNULL(p_sUserId, '') <> '' AND p_sUserId NOT IN (sClientId, sEnteredByClientId) THEN 'The bid is not the client''s'
                WHEN nBidStatus <> 1 THEN 'The bid is no longer pending' ELSE '' END
    INTO v_sMessage FROM tblIPOTransaction WHERE nTransactionNo = p_nTransactionNo;
    IF v_sMessage IS NULL THEN
        SET v_sMessage = 'No such bid';
    END IF;
    IF v_sMessage = '' THEN
        INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId, sLoginGroupId)
        SELECT nTransactionNo, nRevisionNo, 'D', nBidStatus, nBidAmount, sPGRefNo, IFNULL(p_sUserId, ''), IFNULL(p_sGroupId, '')
        FROM tblIPOTransaction WHERE nTransactionNo = p_nTransactionNo;
        SELECT 1 AS nSuccess, 'Bid cancellation requested' AS sMessage;
    ELSE
        SELECT 0 AS nSuccess, v_sMessage AS sMessage;
    END IF;
    SELECT b.sBidId, t.nRevisionNo, t.sClientTypeCode, t.nExchange, t.nApplicationNo, t.sDPId, t.sBeneficiaryId, t.nPaymentMode, t.sUPIId,
        b.nQuantity, b.nPrice, b.sBidCutOffFlag
    FROM tblIPOTransaction t JOIN tblIPOBidDetails b ON b.nTransactionNo = t.nTransactionNo
    WHERE t.nTransactionNo = p_nTransactionNo AND v_sMessage = '' ORDER BY b.nBidLineNo;
    SELECT x.sExchangeCode FROM tblIPOTransaction t JOIN tblIPOExchange x ON x.sIPOCode = t.sIPOCode AND x.nExchangeID = t.nExchange
    WHERE t.nTransactionNo = p_nTransactionNo;
END //

-- Marks a bid cancelled after its delete request (at the exchange, when it was there), with the revision and the channel. No result.
CREATE OR REPLACE PROCEDURE stp_IPOUpdateCancelTransaction(IN p_nTransactionNo INT, IN p_nRevisionNo INT, IN p_sModifiedFrom VARCHAR(20))
BEGIN
    UPDATE tblIPOTransaction SET nBidStatus = 3, nRevisionNo = GREATEST(nRevisionNo, IFNULL(p_nRevisionNo, 0)), sModifiedFrom = IFNULL(p_sModifiedFrom, ''),
        sBidStatus = IF(EXISTS (SELECT 1 FROM tblIPOBidDetails b WHERE b.nTransactionNo = p_nTransactionNo AND b.sBidId NOT IN ('', '0')), 'CR', sBidStatus),
        dtModifiedDate = NOW()
    WHERE nTransactionNo = p_nTransactionNo AND nBidStatus = 1;
    IF ROW_COUNT() > 0 THEN
        INSERT INTO tblIPOTransactionLog (nTransactionNo, nRevisionNo, sAction, nBidStatus, nAmountToPay, sPGRefNo, sLoginUserId)
        SELECT nTransactionNo, nRevisionNo, 'C', nBidStatus, nBidAmount, sPGRefNo, IFNULL(p_sModifiedFrom, '') FROM tblIPOTransaction WHERE nTransactionNo = p_nTransactionNo;
    END IF;
END //

-- ---------------------------------------------------------------- PowerGate (the bids' funds)

-- Sets the description of a PowerGate reference's ledger rows ("IPO - <name> - <status>"). No result.
CREATE OR REPLACE PROCEDURE stp_PGUpdateTransactionDesc(IN p_sTxnRefNo VARCHAR(30), IN p_sDescription VARCHAR(500))
    UPDATE tblPGTransaction SET sDescription = IFNULL(p_sDescription, '') WHERE sTxnRefNo = p_sTxnRefNo //

-- The client's ledger rows under a PowerGate reference that are still open (nAmount in paise, a debit negative). The IPO
-- product's debits (blocks) handed out here are taken for release, so that a block is released only once.
CREATE OR REPLACE PROCEDURE stp_GetOrderTxnDetails(IN p_sClientId VARCHAR(20), IN p_sTxnRefNo VARCHAR(30), IN p_sGroupId VARCHAR(20))
BEGIN
    SELECT nTxnId, sClientId, sGroupId, sTxnRefNo, nAmount, nProductCode FROM tblPGTransaction
    WHERE sClientId = p_sClientId AND sGroupId = IFNULL(p_sGroupId, '') AND sTxnRefNo = p_sTxnRefNo AND bReleased = 0 ORDER BY nTxnId;
    UPDATE tblPGTransaction SET bReleased = 1
    WHERE sClientId = p_sClientId AND sGroupId = IFNULL(p_sGroupId, '') AND sTxnRefNo = p_sTxnRefNo AND nProductCode = 7 AND nAmount < 0;
END //

-- A release (refund) of a block: credits the amount (paise) to the client's product under the new reference, once per
-- reference and product (the ODIN and PowerGate copies of one request are one database here). No result.
CREATE OR REPLACE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_sProductCode VARCHAR(5), IN p_sClientId VARCHAR(20), IN p_nAmount DECIMAL(20,2),
    IN p_sTxnRefNo VARCHAR(30), IN p_sTxnType VARCHAR(10), IN p_sAdminId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
    IF IFNULL(p_nAmount, 0) > 0 AND NOT EXISTS (SELECT 1 FROM tblPGTransaction WHERE sTxnRefNo = p_sTxnRefNo AND sClientId = p_sClientId
                                                AND nProductCode = CAST(p_sProductCode AS SIGNED)) THEN
        INSERT INTO tblPGTransaction (sTxnRefNo, sClientId, sGroupId, nProductCode, nAmount, sTxnType, sDescription)
        VALUES (p_sTxnRefNo, p_sClientId, IFNULL(p_sGroupId, ''), CAST(p_sProductCode AS SIGNED), ROUND(p_nAmount), IFNULL(p_sTxnType, ''),
                CONCAT('Released by ', IFNULL(p_sAdminId, '')));
    END IF;
END //

-- The product that auto-allocation feeds the product from; -1 = none
CREATE OR REPLACE PROCEDURE stp_GetAutoAllocationDefault(IN p_nProductId INT)
    SELECT IFNULL((SELECT nFromProductId FROM tblPGAutoAllocationDefault WHERE nProductId = p_nProductId), -1) AS nAutoAllocation //

-- The product allocations allowed to an admin user: nFromProductId to nToProductId
CREATE OR REPLACE PROCEDURE stp_FundAllocConfigGetAllowedProductsAllocation(IN p_sUser VARCHAR(20))
    SELECT nFromProductId, nToProductId FROM tblFundAllocConfig WHERE sUser = p_sUser ORDER BY nFromProductId, nToProductId //

-- ---------------------------------------------------------------- look-ups

-- The name of an offer (p_nType 2: of a bond)
CREATE OR REPLACE PROCEDURE stp_GetIPOName(IN p_sCode VARCHAR(15), IN p_nType INT)
    SELECT sBondName AS sIPOName FROM tblBondMaster WHERE IFNULL(p_nType, 1) = 2 AND sBondCode = p_sCode
    UNION ALL SELECT sIPOName FROM tblIPOMaster WHERE IFNULL(p_nType, 1) <> 2 AND sIPOCode = p_sCode //

-- The active client types
CREATE OR REPLACE PROCEDURE stp_IPOGetClientTypeCode()
    SELECT sClientTypeCode, sClientTypeName FROM tblIPOClientTypeMaster WHERE sStatus = '1' ORDER BY sClientTypeName //

-- The application categories
CREATE OR REPLACE PROCEDURE stp_IPOGetAppCategory()
    SELECT nAppCategoryCode, sAppShortDesc, sAppCategoryDesc FROM tblIPOAppCategoryMaster ORDER BY nAppCategoryCode //

-- The application categories of a bond
CREATE OR REPLACE PROCEDURE stp_BondGetAppCategory(IN p_sBondCode VARCHAR(15))
    SELECT nAppCategoryCode, sAppCategoryName, sAppCategoryShortName FROM tblBondCategory WHERE sBondCode = p_sBondCode ORDER BY nAppCategoryCode //

-- The depository participants that the clients' demat accounts name, of a type (NSDL: DP ids IN..., CDSL: the others; else all)
CREATE OR REPLACE PROCEDURE stp_IPOGetDPIds(IN p_sDPType VARCHAR(10))
    SELECT sDPId, MAX(sDPName) AS sDPName, IF(sDPId LIKE 'IN%', 'NSDL', 'CDSL') AS sDPType FROM tblWAClientDPDetails
    WHERE IFNULL(p_sDPType, '') NOT IN ('NSDL', 'CDSL') OR IF(sDPId LIKE 'IN%', 'NSDL', 'CDSL') = p_sDPType
    GROUP BY sDPId ORDER BY sDPId //

-- The client types mapped to an offer, per application category (the bulk check reads the code as column 0)
CREATE OR REPLACE PROCEDURE stp_IPOGetClientTypeForIPO(IN p_sIPOCode VARCHAR(15))
    SELECT c.sClientTypeCode, m.nAppCategoryCode, c.sClientTypeName, m.sDefaultClientType
    FROM tblInstrClientType m JOIN tblIPOClientTypeMaster c ON FIND_IN_SET(c.sClientTypeCode, m.sClientTypeCode)
    WHERE m.sInstrType = 'IPO' AND m.sInstrCode = p_sIPOCode ORDER BY m.nAppCategoryCode, c.sClientTypeName //

DELIMITER ;
