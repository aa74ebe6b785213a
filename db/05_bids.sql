-- Bids (Transaction, J26-J32): the bid table's extension, the bid lines, the bid log and the procedures that place,
-- modify, re-price, cancel and fund an IPO, FPO or OFS bid. Amounts and prices in paise, as the callers pass them.
-- nBidStatus 1 pending, 2 confirmed, 3 cancelled, 4 rejected; nPaymentMode 1 online (PowerGate), 2 cheque, 3 ASBA, 4 UPI;
-- nExchange 1 NSE, 3 BSE.

-- ---------------------------------------------------------------- the bid table (one row an application)
-- The columns of db/02_users.sql keep their meaning: nCategoryCode = the client's application category, nQuantity/nPrice/
-- bCutOffFlag = the best bid line (a copy of tblIPOBidDetails' line nBestBid), nBidAmount = the amount blocked/payable
-- (paise, = nAmountToPay), sPGRefNo = the PowerGate reference under which the funds are blocked ('' or '0' = none).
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
    ADD COLUMN IF NOT EXISTS sClientDetails       VARCHAR(500) NOT NULL DEFAULT '' COMMENT 'free client details passed on modification',
    ADD COLUMN IF NOT EXISTS sASBALocationCode    VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'ASBA: location (city) code',
    ADD COLUMN IF NOT EXISTS sASBABankCode        VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'ASBA: SCSB bank code',
    ADD COLUMN IF NOT EXISTS sASBABranchName      VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'ASBA: branch name',
    ADD COLUMN IF NOT EXISTS sASBAAccountNumber   VARCHAR(30)  NOT NULL DEFAULT '' COMMENT 'ASBA: bank account number',
    ADD COLUMN IF NOT EXISTS sUPIId               VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'UPI id (payment mode 4)',
    ADD COLUMN IF NOT EXISTS sReferenceNo         VARCHAR(50)  NOT NULL DEFAULT '' COMMENT 'caller''s reference number (API); unique per offer when given',
    ADD COLUMN IF NOT EXISTS bParkedOrder         TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = parked: held to be sent to the exchange later',
    ADD COLUMN IF NOT EXISTS sReqProduct          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'channel that placed the bid (sInitiatedFrom)',
    ADD COLUMN IF NOT EXISTS sModifiedFrom        VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'channel of the last modification/cancellation',
    ADD COLUMN IF NOT EXISTS bUpwardModification  TINYINT(1)   NOT NULL DEFAULT 0  COMMENT '1 = last modification raised the margin',
    ADD COLUMN IF NOT EXISTS sRRFlag              VARCHAR(5)   NOT NULL DEFAULT '' COMMENT 'RR flag passed on modification',
    ADD COLUMN IF NOT EXISTS sModifiedBy          VARCHAR(20)  NOT NULL DEFAULT '' COMMENT 'login of the last change',
    ADD COLUMN IF NOT EXISTS dtModifiedDate       DATETIME     NULL                COMMENT 'time of the last change';

-- The bid lines of an application (1 to 3). Quantity in shares; prices, discounts and amounts in paise.
CREATE TABLE IF NOT EXISTS tblIPOBidDetails (
    nTransactionNo  INT          NOT NULL COMMENT 'tblIPOTransaction.nTransactionNo',
    nBidLineNo      INT          NOT NULL COMMENT 'line 1, 2 or 3 (Quantity1/Price1 ...)',
    nQuantity       BIGINT       NOT NULL DEFAULT 0,
    nPrice          BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise (the cap price for a cut-off line)',
    nDiscount       BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise a share',
    nPayableAmount  BIGINT       NOT NULL DEFAULT 0  COMMENT 'paise: quantity x (price - discount)',
    sBidCutOffFlag  CHAR(1)      NOT NULL DEFAULT 'N' COMMENT 'Y = bid at cut-off',
    sBidId          VARCHAR(30)  NOT NULL DEFAULT '' COMMENT 'bid id the exchange gave ("" or "0" = not yet at the exchange)',
    nBidRefNum      BIGINT       NULL                COMMENT 'bid reference number sent to the exchange',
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
