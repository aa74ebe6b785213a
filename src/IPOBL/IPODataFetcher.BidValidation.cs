/*
 * Checks an IPO bid of up to three quantity and price pairs against limits for the bidder's
 * category, and returns readable error messages instead of throwing. ValidateQuantity checks the
 * minimum lot, lot-size multiples, an absolute ceiling and a per-category maximum counted in lots.
 * ValidatePrice checks per-category floor and cap prices and tick-size multiples. Both pick their
 * limits from objIPOTrans.User.IPOCategoryCode, so User must be set before either is called.
 * Neither reads or changes instance state, and each keeps checking after a failure, so one call
 * can return several messages; an empty list means every check passed.
 */
using System;
using System.Collections.Generic;


namespace LORVETRO.IPOBL
{
    public partial class IPODataFetcher
    {
        #region Delete
        /// <summary>
        /// Validates the three bid quantities against lot rules and the category maximum, and
        /// returns every rule they break. lLots is the lot size used for the multiple checks and
        /// for scaling the maximums. iMinLotQty is the smallest allowed positive quantity. Each
        /// iMaxBidQty value is a maximum counted in lots. A zero quantity stands for an unused bid
        /// slot, except that the quantity for the first slot is always checked for multiples and
        /// the category maximum.
        /// </summary>
        private static List<string> ValidateQuantity(Transaction objIPOTrans, long lQuantity1, long lQuantity2, long lQuantity3, long lLots, int iMinLotQty, int iMaxBidQtyRetail, int iMaxBidQtyNIB, int iMaxBidQtyQIB, int iMaxBidQtyEMP, int iMaxBidQtySHA,int iMaxBidQtyPOL)
        {
            // Errors are appended in a fixed order: minimum lot, then slot 1, slot 2 and slot 3.
            // Callers get them in that order.
            List<string> lstValidationErrors = new List<string>();

            // Only positive quantities are compared with the minimum, so empty slots (0) do not
            // fail. One combined message is added even if more than one slot is below the minimum.
            if ((lQuantity1 > 0 && lQuantity1 < iMinLotQty) || (lQuantity2 > 0 && lQuantity2 < iMinLotQty) || (lQuantity3 > 0 && lQuantity3 < iMinLotQty))
            {
                // The message shows the lot size lLots, not iMinLotQty, so the text matches the
                // threshold only when the two values are equal.
                lstValidationErrors.Add("Min Lot for Bid is " + lLots);
            }

            // The lLots > 0 guard skips the modulo when the lot size is zero, which would
            // otherwise throw DivideByZeroException on a long. With lot 50, a quantity of 120
            // fails because 120 % 50 = 20, and 150 passes.
            if (lLots > 0 && lQuantity1 % lLots != 0)
            {
                lstValidationErrors.Add("Quantity1 should be multiple of Lot Size");
            }

            // Absolute ceiling on the quantity in shares, applied regardless of category.
            if (lQuantity1 > 99999999999)
            {
                lstValidationErrors.Add("Order Quantity1 should be less than or equal to 99999999999");
            }

            // A non-positive lot size is treated as 1, so a maximum counted in lots still gives a
            // usable share limit. Convert.ToInt32 throws OverflowException when lLots is outside
            // the int range.
            int iLot = Convert.ToInt32(lLots) > 0 ? Convert.ToInt32(lLots) : 1;

            // Only category codes 1 to 6 have a maximum. Any other code skips the per-category
            // check entirely.
            if (objIPOTrans.User.IPOCategoryCode == 1)      //Retail
            {
                // A maximum of zero or less switches off the cap for retail. The other categories
                // reach the same result by putting this test in the same condition.
                if (iMaxBidQtyRetail > 0)
                {
                    // The limit in shares is the maximum in lots times the lot size. Example: a
                    // max of 4 lots with lot size 50 allows 200 shares, so a quantity of 250 adds
                    // the error.
                    if (lQuantity1 > (iMaxBidQtyRetail * iLot))
                    {
                        lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyRetail);
                    }
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 2) //NIB
            {
                // Same cap rule as retail, using the NIB maximum. A zero maximum short-circuits to
                // no error.
                if (lQuantity1 > (iMaxBidQtyNIB * iLot) && iMaxBidQtyNIB > 0)
                {
                    lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyNIB);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 3) //QIB
            {
                if (lQuantity1 > (iMaxBidQtyQIB * iLot) && iMaxBidQtyQIB > 0)
                {
                    lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyQIB);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 4) //EMP
            {
                if (lQuantity1 > (iMaxBidQtyEMP * iLot) && iMaxBidQtyEMP > 0)
                {
                    lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyEMP);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 6) //POL
            {
                if (lQuantity1 > (iMaxBidQtyPOL * iLot) && iMaxBidQtyPOL > 0)
                {
                    lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyPOL);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 5) //SHA
            {
                if (lQuantity1 > (iMaxBidQtySHA * iLot) && iMaxBidQtySHA > 0)
                {
                    lstValidationErrors.Add("Qty1(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtySHA);
                }
            }

            // A positive Price2 with no Quantity2 means slot 2 has only a price. ValidatePrice
            // reports the reverse case, a quantity without a price.
            if (lQuantity2 == 0 && objIPOTrans.Price2 > 0)
            {
                lstValidationErrors.Add("Please enter data for Quantity2");
            }

            // The slot 2 rules run only when a quantity was entered, so an empty second slot adds
            // no lot-multiple or maximum errors.
            if (lQuantity2 > 0)
            {
                if (lLots > 0 && lQuantity2 % lLots != 0)
                {
                    lstValidationErrors.Add("Quantity2 should be multiple of Lot Size");
                }

                // Same absolute share ceiling as slot 1.
                if (lQuantity2 > 99999999999)
                {
                    lstValidationErrors.Add("Order Quantity2 should be less than or equal to 99999999999");
                }

                // Same category dispatch and lot-scaled maximums as slot 1, applied to Quantity2.
                if (objIPOTrans.User.IPOCategoryCode == 1)      //Retail
                {
                    if (lQuantity2 > (iMaxBidQtyRetail * iLot) && iMaxBidQtyRetail > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyRetail);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 2) //NIB
                {
                    if (lQuantity2 > (iMaxBidQtyNIB * iLot) && iMaxBidQtyNIB > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyNIB);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 3) //QIB
                {
                    if (lQuantity2 > (iMaxBidQtyQIB * iLot) && iMaxBidQtyQIB > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyQIB);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 4) //EMP
                {
                    if (lQuantity2 > (iMaxBidQtyEMP * iLot) && iMaxBidQtyEMP > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyEMP);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 6) //POL
                {
                    if (lQuantity2 > (iMaxBidQtyPOL * iLot) && iMaxBidQtyPOL > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyPOL);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 5) //SHA
                {
                    if (lQuantity2 > (iMaxBidQtySHA * iLot) && iMaxBidQtySHA > 0)
                    {
                        lstValidationErrors.Add("Quantity2(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtySHA);
                    }
                }
            }

            // Slot 3 counterpart of the Quantity2 prompt. This one tests the price after dividing
            // by 100, the same form the price checks use.
            if (lQuantity3 == 0 && (objIPOTrans.Price3 / 100) > 0)
            {
                lstValidationErrors.Add("Please enter data for Quantity3");
            }

            // Slot 3 repeats the slot 2 rules: multiple of the lot size, absolute ceiling, and the
            // category maximum scaled by iLot.
            if (lQuantity3 > 0)
            {
                if (lLots > 0 && lQuantity3 % lLots != 0)
                {
                    lstValidationErrors.Add("Quantity3should be multiple of Lot Size");
                }

                if (lQuantity3 > 99999999999)
                {
                    lstValidationErrors.Add("Order Quantity3 should be less than or equal to 99999999999");
                }

                // A code other than 1 to 6 falls through with no maximum check for Quantity3.
                if (objIPOTrans.User.IPOCategoryCode == 1)      //Retail
                {
                    if ((lQuantity3 > (iMaxBidQtyRetail * iLot)) && (iMaxBidQtyRetail > 0))
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyRetail);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 2) //NIB
                {
                    if ((lQuantity3 > (iMaxBidQtyNIB * iLot)) && (iMaxBidQtyNIB > 0))
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyNIB);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 3) //QIB
                {
                    if (lQuantity3 > (iMaxBidQtyQIB * iLot) && iMaxBidQtyQIB > 0)
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyQIB);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 4) //EMP
                {
                    if (lQuantity3 > (iMaxBidQtyEMP * iLot) && iMaxBidQtyEMP > 0)
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyEMP);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 6) //POL
                {
                    if (lQuantity3 > (iMaxBidQtyPOL * iLot) && iMaxBidQtyPOL > 0)
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtyPOL);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 5) //SHA
                {
                    if (lQuantity3 > (iMaxBidQtySHA * iLot) && iMaxBidQtySHA > 0)
                    {
                        lstValidationErrors.Add("Quantity3(Lot) should be less than or equal to the Max Qty(Lot) " + iMaxBidQtySHA);
                    }
                }
            }
            // The caller decides what to do with a non-empty list. This method never throws for a
            // failed rule, only for a null User or an out-of-range lot size.
            return lstValidationErrors;

        }


        /// <summary>
        /// Validates the three bid prices against the floor and cap for the user's category and the
        /// tick size, and returns all failures. Prices on the transaction are kept at 100 times the
        /// rupee value shown in the messages. They are divided by 100 before comparison with the
        /// floor and cap values, and the tick is multiplied by 100 for the multiple check. When
        /// bPartialBid is true, the floor checks are skipped but the cap checks still apply.
        /// </summary>
        protected static List<string> ValidatePrice(Transaction objIPOTrans, bool bPartialBid, long lQuantity1, long lQuantity2, long lQuantity3, double dblRetFloorPrice, double dblRetCapPrice, double dblNIBFloorPrice, double dblNIBCapPrice, double dblQIBFloorPrice, double dblQIBCapPrice, double dblEmpFloorPrice, double dblEmpCapPrice, double dblSHAFloorPrice, double dblSHACapPrice, double dbTickPrice, int iMaxBidQtyRetail,double dblPOLFloorPrice,double dblPOLCapPrice)
        {
            // Messages are collected in order: price 1 range, price 1 tick, then the same checks
            // for slot 2 and slot 3.
            List<string> lstValidationErrors = new List<string>();

            // The category codes here are the same as in ValidateQuantity. Each branch checks the
            // floor and cap for that category only.
            if (objIPOTrans.User.IPOCategoryCode == 1)
            {
                // With bPartialBid set, a price below the floor is accepted. For example, a stored
                // Price1 of 9000 (90.00) passes against a floor of 95 when the bid is partial, and
                // fails otherwise.
                if ((objIPOTrans.Price1 / 100) < dblRetFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblRetFloorPrice);
                }
                // The cap is enforced whether or not the bid is partial.
                if ((objIPOTrans.Price1 / 100) > dblRetCapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblRetCapPrice);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 2)
            {
                if ((objIPOTrans.Price1 / 100) < dblNIBFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblNIBFloorPrice);
                }
                if ((objIPOTrans.Price1 / 100) > dblNIBCapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblNIBCapPrice);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 3)
            {
                if ((objIPOTrans.Price1 / 100) < dblQIBFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblQIBFloorPrice);
                }
                if ((objIPOTrans.Price1 / 100) > dblQIBCapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblQIBCapPrice);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 4)
            {
                if ((objIPOTrans.Price1 / 100) < dblEmpFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblEmpFloorPrice);
                }
                if ((objIPOTrans.Price1 / 100) > dblEmpCapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblEmpCapPrice);
                }
            }
            else if (objIPOTrans.User.IPOCategoryCode == 6)
            {
                // Code 6 uses its own floor and cap values, given as the last two parameters.
                if ((objIPOTrans.Price1 / 100) < dblPOLFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblPOLFloorPrice);
                }
                if ((objIPOTrans.Price1 / 100) > dblPOLCapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblPOLCapPrice);
                }
            }

            else if (objIPOTrans.User.IPOCategoryCode == 5)//SHA
            {
                if ((objIPOTrans.Price1 / 100) < dblSHAFloorPrice && !bPartialBid)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be greater than or equal to " + dblSHAFloorPrice);
                }
                if ((objIPOTrans.Price1 / 100) > dblSHACapPrice)
                {
                    lstValidationErrors.Add("Price 1(Rs.) Per share should be less than or equal to " + dblSHACapPrice);
                }
            }
            // The tick check runs only for a positive price, so an empty first price does not also
            // get a tick error. It also runs for category codes that have no range branch.
            if ((objIPOTrans.Price1 / 100) > 0)
            {
                // The stored price must divide evenly by the tick scaled by 100. Example: with a
                // tick of 1, the tick becomes 100, so a Price1 of 10050 leaves 50 and fails, while
                // 10000 passes. Because the tick is a double, this remainder is a floating-point
                // modulo.
                if (!(objIPOTrans.Price1 % (dbTickPrice * 100) == 0))
                {
                    lstValidationErrors.Add(" Price 1(Rs.) should be in mulitiples of Tick size " + dbTickPrice);
                }
            }

            // A slot 2 quantity without a price gets only the missing-price message. The range and
            // tick checks for slot 2 run only in the branch below, when a positive price is
            // present.
            if (lQuantity2 > 0 && (objIPOTrans.Price2 / 100) == 0)
            {
                lstValidationErrors.Add("Please enter data for Price2");
            }
            else if (lQuantity2 > 0 && (objIPOTrans.Price2 / 100) > 0)
            {
                // Slot 2 repeats the slot 1 category dispatch, including the bPartialBid exemption
                // from the floor.
                if (objIPOTrans.User.IPOCategoryCode == 1)
                {
                    if ((objIPOTrans.Price2 / 100) < dblRetFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblRetFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblRetCapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblRetCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 2)
                {
                    if ((objIPOTrans.Price2 / 100) < dblNIBFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblNIBFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblNIBCapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblNIBCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 3)
                {
                    if ((objIPOTrans.Price2 / 100) < dblQIBFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblQIBFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblQIBCapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblQIBCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 4)
                {
                    if ((objIPOTrans.Price2 / 100) < dblEmpFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblEmpFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblEmpCapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblEmpCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 6)
                {
                    if ((objIPOTrans.Price2 / 100) < dblPOLFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblPOLFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblPOLCapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblPOLCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 5)//SHA
                {
                    if ((objIPOTrans.Price2 / 100) < dblSHAFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be greater than or equal to " + dblSHAFloorPrice);
                    }
                    if ((objIPOTrans.Price2 / 100) > dblSHACapPrice)
                    {
                        lstValidationErrors.Add("Price 2(Rs.) Per share should be less than or equal to " + dblSHACapPrice);
                    }
                }
                // Inside this branch the price is already known to be positive, so this test
                // always holds here. The tick rule is the same as for Price1.
                if ((objIPOTrans.Price2 / 100) > 0)
                {
                    if (!(objIPOTrans.Price2 % (dbTickPrice * 100) == 0))
                    {
                        lstValidationErrors.Add("Price 2(Rs.) should be in mulitiples of Tick size " + dbTickPrice);
                    }
                }
            }

            // Slot 3 follows the same pattern: first the missing-price prompt, then the range and
            // tick checks only when both a quantity and a positive price exist. A price with no
            // quantity is not checked here.
            if (lQuantity3 > 0 && (objIPOTrans.Price3 / 100) == 0)
            {
                lstValidationErrors.Add("Please enter data for Price3");
            }
            else if (lQuantity3 > 0 && (objIPOTrans.Price3 / 100) > 0)
            {
                // For slot 3, each category's floor is skipped for partial bids and its cap always
                // applies, as in the earlier slots.
                if (objIPOTrans.User.IPOCategoryCode == 1)
                {
                    if ((objIPOTrans.Price3 / 100) < dblRetFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblRetFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblRetCapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblRetCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 2)
                {
                    if ((objIPOTrans.Price3 / 100) < dblNIBFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblNIBFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblNIBCapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblNIBCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 3)
                {
                    if ((objIPOTrans.Price3 / 100) < dblQIBFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblQIBFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblQIBCapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblQIBCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 4)
                {
                    if ((objIPOTrans.Price3 / 100) < dblEmpFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblEmpFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblEmpCapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblEmpCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 6)
                {
                    if ((objIPOTrans.Price3 / 100) < dblPOLFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblPOLFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblPOLCapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblPOLCapPrice);
                    }
                }
                else if (objIPOTrans.User.IPOCategoryCode == 5)//SHA
                {
                    if ((objIPOTrans.Price3 / 100) < dblSHAFloorPrice && !bPartialBid)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be greater than or equal to " + dblSHAFloorPrice);
                    }
                    if ((objIPOTrans.Price3 / 100) > dblSHACapPrice)
                    {
                        lstValidationErrors.Add("Price 3(Rs.) Per share should be less than or equal to " + dblSHACapPrice);
                    }
                }
                // Same tick-multiple rule as the other slots, applied to the stored Price3.
                if ((objIPOTrans.Price3 / 100) > 0)
                {
                    if (!(objIPOTrans.Price3 % (dbTickPrice * 100) == 0))
                    {
                        lstValidationErrors.Add("Price 3(Rs.) should be in mulitiples of Tick size " + dbTickPrice);
                    }
                }
            }
            // An empty list means all entered prices are within range and on tick for the user's
            // category.
            return lstValidationErrors;
        }
        #endregion Delete

        /// <summary>
        /// Declaring this constructor explicitly keeps a public parameterless constructor on the
        /// class. It has no body, so instances start with whatever field defaults or initializers
        /// the class defines.
        /// </summary>
        public IPODataFetcher()
        {
        }
    }
}
