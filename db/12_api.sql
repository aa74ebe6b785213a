-- The REST API (IPODataFetcher, IPORestAPIValidation, J60-J63): an offer's details with its category rules, and the DP and
-- UPI statuses that the exchange pushes for an application. The offer list (stp_IPOGetCurrentPastFutureIPO, 03_ipo.sql), the
-- order book (stp_IPOGetTransactionBook, 06_orders.sql) and the cancel (05_bids.sql) are the other areas' procedures.
-- Reads the bid table of 02_users.sql as 05_bids.sql and 11_gateway.sql extend it.

-- The depository's failure code of a DP verification (the remark is sDPVerReason of 11_gateway.sql)
ALTER TABLE tblIPOTransaction
    ADD COLUMN IF NOT EXISTS sDPVerFailCode VARCHAR(20) NOT NULL DEFAULT '' COMMENT 'failure code of the DP verification that the exchange pushed';

DELIMITER //

-- An offer for the API: one row per application category of the offer (its bid rules) with the offer's master fields;
-- nMinPrice and nMaxPrice are the category's floor and cap. No row when the offer is unknown or has no category.
CREATE OR REPLACE PROCEDURE stp_GetIPOMasterDetails(IN p_sIPOCode VARCHAR(15))
BEGIN
    SELECT m.sIPOCode, m.sIPOName, m.nOfferType, m.sSeries, m.nIPOType, IF(m.nIPOType = 1, 'Book Building', 'Fixed Price') AS sIssueName,
        m.dtFirstDate, m.dtLastDate, m.nTotalIssueQty, m.nFaceValueRs, m.nMarketLotBidQty AS nMarketLotBIDQty,
        m.nMinimumLotBidQty AS nMinimumLotBIDQty, m.nTickSize, m.dtDailyStartTime, m.dtDailyEndTime,
        IFNULL(r.sRegistrarName, '') AS sRegistrarName, m.sRatingAgency, m.nIPORating, m.sProspecteusLink, m.sRTALink,
        IFNULL(m.sBrokerReco, '') AS sBrokerReco, m.nType, m.bPreApplyAllow, m.nListing, v.sExchange AS nExchangeName,
        c.sAppShortDesc, c.sAppCategoryDesc, d.nMinPrice, d.nMaxPrice,
        DATE_FORMAT(d.dtStartDate, '%Y-%m-%d %H:%i:%s') AS sStartDate, DATE_FORMAT(d.dtEndDate, '%Y-%m-%d %H:%i:%s') AS sEndDate,
        d.nMaxBidQtyInLots, d.nMinAmt, d.nMaxAmt, d.sDiscountFlag, d.nDiscount, d.bBidCutOffFlag
    FROM tblIPOMaster m
    JOIN vwIPOMasterList v ON v.sIPOCode = m.sIPOCode
    JOIN tblIPOCategoryDetails d ON d.sIPOCode = m.sIPOCode
    JOIN tblIPOAppCategoryMaster c ON c.nAppCategoryCode = d.nAppCategoryCode
    LEFT JOIN tblIPORegistrarMaster r ON r.nRegistrarID = m.nRegistrarID
    WHERE m.sIPOCode = p_sIPOCode
    ORDER BY d.nAppCategoryCode;
END //

-- The UPI mandate status that the exchange (p_nExchange: 1 NSE, 3 BSE) pushes for an application: the status flag, the amount
-- blocked (paise) and the reason; p_sSymbol, the offer's symbol at that exchange, picks the offer when given.
-- Error: '1' when the application's bid was updated, else '0'
CREATE OR REPLACE PROCEDURE stp_IPOUpdatePayStatus(IN p_nExchange INT, IN p_nApplicationNo BIGINT, IN p_sUPIPaymentStatus VARCHAR(10),
    IN p_nUPIAmtBlocked DECIMAL(20,2), IN p_sUPIStatusReason VARCHAR(500), IN p_sSymbol VARCHAR(20))
BEGIN
    UPDATE tblIPOTransaction t
    SET t.sUPIPaymentStatus = IFNULL(p_sUPIPaymentStatus, ''), t.nUPIAmtBlocked = ROUND(IFNULL(p_nUPIAmtBlocked, 0)),
        t.sUPIStatusReason = LEFT(IFNULL(p_sUPIStatusReason, ''), 500), t.dtModifiedDate = NOW()
    WHERE t.nApplicationNo = p_nApplicationNo
      AND t.nExchange = p_nExchange
      AND (IFNULL(p_sSymbol, '') = '' OR EXISTS (SELECT 1 FROM tblIPOExchange e WHERE e.sIPOCode = t.sIPOCode
                                                   AND e.nExchangeID = t.nExchange AND e.sExchangeCode = p_sSymbol));
    SELECT IF(ROW_COUNT() > 0, '1', '0') AS Error;
END //

-- The DP verification that the exchange (p_nExchange) pushes for an application: the status (PENDING/SUCCESS/FAILED kept as
-- P/S/F, as the bid entry keeps it), the reason and the failure code. Error: '1' when the application's bid was updated, else '0'
CREATE OR REPLACE PROCEDURE stp_IPOUpdateDPStatus(IN p_nExchange INT, IN p_nApplicationNo BIGINT, IN p_sDPVerStatus VARCHAR(10),
    IN p_sDPVerReason VARCHAR(500), IN p_sDPVerFailCode VARCHAR(20))
BEGIN
    UPDATE tblIPOTransaction t
    SET t.sDPVerStatus = CASE UPPER(IFNULL(p_sDPVerStatus, '')) WHEN 'PENDING' THEN 'P' WHEN 'SUCCESS' THEN 'S' WHEN 'FAILED' THEN 'F'
                                                                 ELSE IFNULL(p_sDPVerStatus, '') END,
        t.sDPVerFailCode = LEFT(IFNULL(p_sDPVerFailCode, ''), 20), t.sDPVerReason = LEFT(IFNULL(p_sDPVerReason, ''), 500),
        t.dtModifiedDate = NOW()
    WHERE t.nApplicationNo = p_nApplicationNo
      AND t.nExchange = p_nExchange;
    SELECT IF(ROW_COUNT() > 0, '1', '0') AS Error;
END //

DELIMITER ;
