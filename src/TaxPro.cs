/*
 * Holds the record types for GSTR-1 input rows, and for GSTR-3B it builds, uploads, files and
 * reads back the return JSON. GetData turns a GSTR3BData object into a Save section and an OffSet
 * section, rounding every amount to two decimals. It returns both as JSON from a GSTR3BOutput
 * wrapper. UploadGSTR3B sends such JSON with a PUT, and FileGSTR3B issues a GET on the filing URL;
 * each takes the return period from to_date. UpdateReturnFileClass parses Save JSON back and
 * copies totals into a GSTRReturnFileFigure.
 */
using System.Collections.Generic;

namespace Integration {
	public static partial class GSPIntegrationService {
		public partial class TaxPro {
			public partial class GSTR1 {
				public partial class GSTR1_JSON_Input {

					/// <summary>
					/// Creates all eleven row lists up front, so callers can Add rows at once and
					/// no list is null on a fresh instance.
					/// </summary>
					public GSTR1_JSON_Input() {
						nil_rates_supplies = new List<NilRatesSupplies>();
						b2b = new List<B2BInvoiceDetail>();
						b2cl = new List<B2CLarge>();
						b2cs = new List<B2CSmall>();
						exp = new List<ExportsSummary>();
						cdnr = new List<CreditDebitNote>();
						cdnur = new List<CreditDebitNoteUnReg>();
						hsn = new List<HSNSummary>();
						taxliab = new List<TaxLiabilty>();
						adv_adj = new List<AdvanceAdjusted>();
						doc_summ = new List<DocumentSummary>();
					}

					/// <summary>
					/// One row of invoice-level figures with place of supply, party GSTIN and
					/// dates. It carries CGST, SGST and cess amounts but has no separate
					/// integrated-tax field.
					/// </summary>
					public class B2BInvoiceDetail {
						public string place_of_supply;
						public string gst;
						public string InvNo;
						public string e_commerce_gstin;
						public string party_state_code;
						public double taxable;
						public double invoice_value;
						public System.DateTime InvDate;
						public string reverse_charge;
						public string invoice_type;
						public double tax_rate;
						public double cgst_tax_amount;
						public double sgst_tax_amount;
						public double cess;
					}
					/// <summary>
					/// Amounts for exempted, non-GST and nil-rated supplies, with Seq as an integer
					/// sequence number for the row.
					/// </summary>
					public class NilRatesSupplies {
						public double ExemptedAmount;
						public double NonGSTSuppliesAmount;
						public double NillRatedAmount;
						public int Seq;
					}
					/// <summary>
					/// Invoice-level row without a party GSTIN. Its tax amounts are cgst_tax_amount
					/// and cess only.
					/// </summary>
					public class B2CLarge {
						public string place_of_supply;
						public string InvNo;
						public string e_commerce_gstin;
						public int inactive_gstn;
						public System.DateTime InvDate;
						public double invoice_value;
						public double tax_rate;
						public double taxable;
						public double cgst_tax_amount;
						public double cess;
					}
					/// <summary>
					/// Summary row keyed by supply type, place of supply and rate rather than by
					/// invoice number.
					/// </summary>
					public class B2CSmall {
						public string e_commerce_gstin;
						public double taxable;
						public string supply_type;
						public string place_of_supply;
						public double tax_rate;
						public int inactive_gstn;
						public string type;
						public double cgst_tax_amount;
						public double sgst_tax_amount;
						public double cess;
					}
					/// <summary>
					/// Export row with invoice data plus shipping reference, shipping date and port
					/// code. Taxable value is held as TotalTaxableValue here, not as taxable.
					/// </summary>
					public class ExportsSummary {
						public string export_type;
						public string InvNo;
						public System.DateTime InvDate;
						public double invoice_value;
						public string shipping_tracking_no;
						public System.DateTime shipping_date;
						public string port_code;
						public double TotalTaxableValue;
						public double tax_rate;
						public double cess_amount;
					}
					/// <summary>
					/// Credit or debit note row that refers back to an earlier invoice through
					/// AgainstInvNo and AgainstInvDate.
					/// </summary>
					public class CreditDebitNote {
						public string gst_no;
						public string InvNo;
						public string AgainstInvNo;
						public string place_of_supply;
						public System.DateTime InvDate;                  //InvDate, DD-MM-YYYY
						public System.DateTime AgainstInvDate;           //AgainstInvDate, DD-MM-YYYY
						public string document_type;
						public string reason;
						public double note_voucher_value;
						public string pre_gst;
						public string reverse_charge;
						public string invoice_type;
						public double tax_rate;
						public double taxable;
						public double cgst_tax_amount;
						public double sgst_tax_amount;
						public double cess;
					}

					/// <summary>
					/// Same shape as CreditDebitNote minus the party GSTIN, plus the ur_type
					/// string.
					/// </summary>
					public class CreditDebitNoteUnReg {
						public string InvNo;
						public string AgainstInvNo;
						public string place_of_supply;
						public System.DateTime InvDate;
						public System.DateTime AgainstInvDate;
						public string document_type;
						public string reason;
						public double note_voucher_value;
						public string pre_gst;
						public string reverse_charge;
						public string invoice_type;
						public double tax_rate;
						public double taxable;
						public double cgst_tax_amount;
						public double sgst_tax_amount;
						public double cess;
						public string ur_type;
					}
					/// <summary>
					/// One summary line per HSN code with quantity, taxable value and per-tax
					/// totals, including TotalIGST.
					/// </summary>
					public class HSNSummary {
						public string HSNCode;
						public string Unit;
						public string HSNDescription;
						public string HSNType;
						public double Qty;
						public double TaxableValue;

						public double TotalIGST;
						public double Tax_Rate;
						public double TotalSGST;
						public double TotalCGST;
						public double cess;
					}

					/// <summary>
					/// Summary row with upper-case CGST, SGST and IGST fields, where
					/// AdvanceAdjusted uses lower-case names.
					/// </summary>
					public class TaxLiabilty {
						public string place_of_supply;
						public string supply_type;
						public double tax_rate;
						public double taxable;
						public double cess;
						public double CGST;
						public double SGST;
						public double IGST;
					}
					public class AdvanceAdjusted {
						public string place_of_supply;
						public string supply_type;
						public double tax_rate;
						public double taxable;
						public double cess;
						public double cgst;
						public double sgst;
						public double igst;
					}
					/// <summary>
					/// Document number range from min_num to max_num, kept as strings, with integer
					/// counts of total and cancelled documents.
					/// </summary>
					public class DocumentSummary {
						public string type;
						public string min_num;
						public string max_num;
						public int total;
						public int cancelled;
					}

				}
			}

			[System.Runtime.Serialization.DataContract]
			public partial class GSTR3B {

				/// <summary>
				/// Deserialises jsonData as Save; when that yields null, info is left as it was.
				/// Output figures are assigned, replacing earlier values, while the
				/// input-tax-credit figures use +=, so calling this twice on the same info doubles
				/// those credit fields.
				/// </summary>
				public static void UpdateReturnFileClass(string jsonData, GSPIntegrationService.GSTRReturnFileFigure info) {
					var data_save = IntegrationConvert.JsonToClass(typeof(Save), jsonData) as Save;
					if (data_save != null) {
						// Only the 3.1 rows osup_det, osup_zero and osup_nil_exmp feed the output
						// totals; osup_nongst is not read here.
						info.output_taxable_register = data_save.sup_details.osup_det.txval;
						info.output_taxable_zero_rate = data_save.sup_details.osup_zero.txval;
						info.output_taxable_nil = data_save.sup_details.osup_nil_exmp.txval;
						// Each tax head sums the same three rows; for example, iamt of 100, 20 and
						// 0 gives output_igst 120.
						info.output_igst = data_save.sup_details.osup_det.iamt +
							data_save.sup_details.osup_zero.iamt + 
							data_save.sup_details.osup_nil_exmp.iamt;
						info.output_cgst = data_save.sup_details.osup_det.camt + 
							data_save.sup_details.osup_zero.camt +
							data_save.sup_details.osup_nil_exmp.camt;
						info.output_sgst = data_save.sup_details.osup_det.samt + 
							data_save.sup_details.osup_zero.samt +
							data_save.sup_details.osup_nil_exmp.samt;
						info.output_cess = data_save.sup_details.osup_det.csamt +
							data_save.sup_details.osup_zero.csamt +
							data_save.sup_details.osup_nil_exmp.csamt;

						//ITC Available
						foreach (var itc in data_save.itc_elg.itc_avl) {
							// Reads only the IMPG, IMPS and OTH entries by exact string match. The
							// ISRC and ISD rows that GetData writes into itc_avl are skipped. IMPG
							// and IMPS contribute only their IGST amount.
							if (itc.ty == "IMPG") {
								info.input_import_goods_igst += itc.iamt;
							} else if (itc.ty == "IMPS") {
								info.input_import_service_igst += itc.iamt;
							} else if (itc.ty == "OTH") {
								info.other_input_igst += itc.iamt;
								info.other_input_cgst += itc.camt;
								info.other_input_sgst += itc.samt;
								info.other_input_cess += itc.csamt;
							}
						}

						//Input Supplies liable to Reverse Charge
						info.input_rev_taxable = data_save.sup_details.isup_rev.txval;
						// Reverse-charge figures come straight from the isup_rev row, with no
						// summing.
						info.input_rev_igst = data_save.sup_details.isup_rev.iamt;
						info.input_rev_cgst = data_save.sup_details.isup_rev.camt;
						info.input_rev_sgst = data_save.sup_details.isup_rev.samt;
						info.input_rev_cess = data_save.sup_details.isup_rev.csamt;
					}
				}

				/// <summary>
				/// Every error found is appended to ev_str instead of returning at once, so one
				/// Error result lists all bad rows. Amounts go through Math.Round(x, 2), which by
				/// default rounds midpoints to the even digit.
				/// </summary>
				public static IntegrationRetObject GetData(GSTR3BData info) {
					string ev_str = "";
					// Only the month and year of to_date are used, to build ret_period.
					System.DateTime dt_ = info.to_date.ToDateTimeFromString();

					
					#region Block 3.1 & 4 & 5

					Save data_save = new Save();

					// Strips apostrophes from the GSTIN before it goes into the JSON.
					data_save.gstin = info.gst_no.Replace("'", "");
					// Builds the period as a two-digit month followed by the four-digit year;
					// month 7 gives "07" followed by the year.
					data_save.ret_period = dt_.Month.ToString("D2") + dt_.Year.ToString();
					//block 3.1
					data_save.sup_details.osup_det.txval = System.Math.Round(info._31A.taxable, 2);
					data_save.sup_details.osup_det.iamt = System.Math.Round(info._31A.igst, 2);
					data_save.sup_details.osup_det.camt = System.Math.Round(info._31A.cgst, 2);
					data_save.sup_details.osup_det.samt = System.Math.Round(info._31A.sgst, 2);
					data_save.sup_details.osup_det.csamt = System.Math.Round(info._31A.cess, 2);

					data_save.sup_details.osup_zero.txval = System.Math.Round(info._31B.taxable, 2);
					data_save.sup_details.osup_zero.iamt = System.Math.Round(info._31B.igst, 2);
					data_save.sup_details.osup_zero.camt = System.Math.Round(info._31B.cgst, 2);
					data_save.sup_details.osup_zero.samt = System.Math.Round(info._31B.sgst, 2);
					data_save.sup_details.osup_zero.csamt = System.Math.Round(info._31B.cess, 2);

					data_save.sup_details.osup_nil_exmp.txval = System.Math.Round(info._31C.taxable, 2);
					data_save.sup_details.osup_nil_exmp.iamt = System.Math.Round(info._31C.igst, 2);
					data_save.sup_details.osup_nil_exmp.camt = System.Math.Round(info._31C.cgst, 2);
					data_save.sup_details.osup_nil_exmp.samt = System.Math.Round(info._31C.sgst, 2);
					data_save.sup_details.osup_nil_exmp.csamt = System.Math.Round(info._31C.cess, 2);

					data_save.sup_details.isup_rev.txval = System.Math.Round(info._31D.taxable, 2);
					data_save.sup_details.isup_rev.iamt = System.Math.Round(info._31D.igst, 2);
					data_save.sup_details.isup_rev.camt = System.Math.Round(info._31D.cgst, 2);
					data_save.sup_details.isup_rev.samt = System.Math.Round(info._31D.sgst, 2);
					data_save.sup_details.isup_rev.csamt = System.Math.Round(info._31D.cess, 2);

					data_save.sup_details.osup_nongst.txval = System.Math.Round(info._31E.taxable, 2);
					data_save.sup_details.osup_nongst.iamt = System.Math.Round(info._31E.igst, 2);
					data_save.sup_details.osup_nongst.camt = System.Math.Round(info._31E.cgst, 2);
					data_save.sup_details.osup_nongst.samt = System.Math.Round(info._31E.sgst, 2);
					data_save.sup_details.osup_nongst.csamt = System.Math.Round(info._31E.cess, 2);

					// The three 3.2 lists are created here because the Save constructor leaves
					// them null. They stay non-null, and empty, when InterSupplyDet is null or has
					// no rows.
					data_save.inter_sup.unreg_details = new List<Save.SupplyInter32.Detail>();
					data_save.inter_sup.comp_details = new List<Save.SupplyInter32.Detail>();
					data_save.inter_sup.uin_details = new List<Save.SupplyInter32.Detail>();

					if(info.InterSupplyDet != null) {
						foreach (var x in info.InterSupplyDet) {
							var b = new Save.SupplyInter32.Detail();
							b.txval = System.Math.Round(x.taxable, 2);
							b.iamt = System.Math.Round(x.tax, 2);
							// D2 pads the state code to two digits, so 7 becomes "07".
							b.pos = x.state_code.ToString("D2");
							// Accepts codes 1 to 98 only. An out-of-range code adds a message but
							// the row is still built and added, and the final check turns the
							// whole call into an Error.
							if(x.state_code < 1 || (x.state_code >= 99)) ev_str += "Block 3.2: Invalid POS Code" + System.Environment.NewLine;

							// A row whose supplies_mode_to matches none of the three recipient
							// kinds is dropped without any message.
							if (x.supplies_mode_to == GSTR3BInterSupplyMadeTo.UnregisteredPerson) data_save.inter_sup.unreg_details.Add(b);
							else if (x.supplies_mode_to == GSTR3BInterSupplyMadeTo.CompositionTaxablePerson) data_save.inter_sup.comp_details.Add(b);
							else if (x.supplies_mode_to == GSTR3BInterSupplyMadeTo.UINHolders) data_save.inter_sup.uin_details.Add(b);
						}
					}

					// A new Detail is created for each block-4 row and reused only as a variable.
					// itc_avl gets IMPG, IMPS, ISRC, ISD and OTH in that order, itc_rev gets RUL
					// then OTH, and itc_inelg gets RUL then OTH.
					var d = new Save.EligibleITC4.Detail();

					d.iamt = System.Math.Round(info._4A1.igst, 2);
					d.camt = System.Math.Round(info._4A1.cgst, 2);
					d.samt = System.Math.Round(info._4A1.sgst, 2);
					d.csamt = System.Math.Round(info._4A1.cess, 2);
					// UpdateReturnFileClass matches on these ty strings, so changing them changes
					// what it reads back.
					d.ty = "IMPG";
					data_save.itc_elg.itc_avl.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4A2.igst, 2);
					d.camt = System.Math.Round(info._4A2.cgst, 2);
					d.samt = System.Math.Round(info._4A2.sgst, 2);
					d.csamt = System.Math.Round(info._4A2.cess, 2);
					d.ty = "IMPS";
					data_save.itc_elg.itc_avl.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4A3.igst, 2);
					d.camt = System.Math.Round(info._4A3.cgst, 2);
					d.samt = System.Math.Round(info._4A3.sgst, 2);
					d.csamt = System.Math.Round(info._4A3.cess, 2);
					d.ty = "ISRC";
					data_save.itc_elg.itc_avl.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4A4.igst, 2);
					d.camt = System.Math.Round(info._4A4.cgst, 2);
					d.samt = System.Math.Round(info._4A4.sgst, 2);
					d.csamt = System.Math.Round(info._4A4.cess, 2);
					d.ty = "ISD";
					data_save.itc_elg.itc_avl.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4A5.igst, 2);
					d.camt = System.Math.Round(info._4A5.cgst, 2);
					d.samt = System.Math.Round(info._4A5.sgst, 2);
					d.csamt = System.Math.Round(info._4A5.cess, 2);
					d.ty = "OTH";
					data_save.itc_elg.itc_avl.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4B1.igst, 2);
					d.camt = System.Math.Round(info._4B1.cgst, 2);
					d.samt = System.Math.Round(info._4B1.sgst, 2);
					d.csamt = System.Math.Round(info._4B1.cess, 2);
					d.ty = "RUL";
					data_save.itc_elg.itc_rev.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4B2.igst, 2);
					d.camt = System.Math.Round(info._4B2.cgst, 2);
					d.samt = System.Math.Round(info._4B2.sgst, 2);
					d.csamt = System.Math.Round(info._4B2.cess, 2);
					d.ty = "OTH";
					data_save.itc_elg.itc_rev.Add(d);

					// Net credit 4(C) is copied as given and is not computed from the available
					// and reversed rows.
					data_save.itc_elg.itc_net.iamt = System.Math.Round(info._4C.igst, 2);
					data_save.itc_elg.itc_net.camt = System.Math.Round(info._4C.cgst, 2);
					data_save.itc_elg.itc_net.samt = System.Math.Round(info._4C.sgst, 2);
					data_save.itc_elg.itc_net.csamt = System.Math.Round(info._4C.cess, 2);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4D1.igst, 2);
					d.camt = System.Math.Round(info._4D1.cgst, 2);
					d.samt = System.Math.Round(info._4D1.sgst, 2);
					d.csamt = System.Math.Round(info._4D1.cess, 2);
					d.ty = "RUL";
					data_save.itc_elg.itc_inelg.Add(d);

					d = new Save.EligibleITC4.Detail();
					d.iamt = System.Math.Round(info._4D2.igst, 2);
					d.camt = System.Math.Round(info._4D2.cgst, 2);
					d.samt = System.Math.Round(info._4D2.sgst, 2);
					d.csamt = System.Math.Round(info._4D2.cess, 2);
					d.ty = "OTH";
					data_save.itc_elg.itc_inelg.Add(d);

					// Block 5 always gets two rows, GST then NONGST, each holding inter-state and
					// intra-state values.
					var sup = new Save.InwardSupplyDetail5.Detail();
					sup.inter = System.Math.Round(info._5A_InterState, 2);
					sup.intra = System.Math.Round(info._5A_IntraState, 2);
					sup.ty = "GST";
					data_save.inward_sup.isup_details.Add(sup);

					sup = new Save.InwardSupplyDetail5.Detail();
					sup.inter = System.Math.Round(info._5B_InterState, 2);
					sup.intra = System.Math.Round(info._5B_IntraState, 2);
					sup.ty = "NONGST";
					data_save.inward_sup.isup_details.Add(sup);

					// Interest and late-fee amounts are always sent as zero; the entered offset
					// interest goes only into the OffSet part.
					data_save.intr_ltfee.intr_details.iamt = 0;
					data_save.intr_ltfee.intr_details.camt = 0;
					data_save.intr_ltfee.intr_details.samt = 0;
					data_save.intr_ltfee.intr_details.csamt = 0;

					#endregion


					#region off Set

					//7.1, 7.2, 7.3, 7.4

					var data_off = new OffSet();

					// Every offset_detail entry yields exactly one cash row and one credit row, so
					// the two lists stay the same length and in step.
					data_off.pdcash = new List<OffSet.PaidByCash>();
					data_off.pditc = new List<OffSet.PaidByCreditITC>();
					if(info.offset_detail != null) {
						foreach (var x in info.offset_detail) {
							OffSet.PaidByCash offset_pd = new OffSet.PaidByCash();
							OffSet.PaidByCreditITC itc_pd = new OffSet.PaidByCreditITC();

							// trans_typ is compared with exact, case-sensitive strings. A value
							// that matches none of them still adds a pair of rows with only
							// trans_typ set.
							offset_pd.trans_typ = x.trans_typ;

							offset_pd.liab_ldg_id = "??";

							// Integrated tax may be paid from integrated, central and state
							// credit, but it takes no late fee.
							if (offset_pd.trans_typ == "Integrated Tax") {
								offset_pd.ipd = System.Math.Round(x.paid_in_cash, 2);
								offset_pd.i_intrpd = System.Math.Round(x.interest, 2);

								itc_pd.i_pdi = System.Math.Round(x.itc_integrated_tax, 2);
								itc_pd.i_pdc = System.Math.Round(x.itc_central_tax, 2);
								itc_pd.i_pds = System.Math.Round(x.itc_state_tax, 2);
							} else if (offset_pd.trans_typ == "Central Tax") {
								offset_pd.cpd = System.Math.Round(x.paid_in_cash, 2);
								offset_pd.c_intrpd = System.Math.Round(x.interest, 2);
								offset_pd.c_lfeepd = System.Math.Round(x.late_fee, 2);

								itc_pd.c_pdi = System.Math.Round(x.itc_integrated_tax, 2);
								itc_pd.c_pdc = System.Math.Round(x.itc_central_tax, 2);
							} else if (offset_pd.trans_typ == "State/UT Tax") {
								offset_pd.spd = System.Math.Round(x.paid_in_cash, 2);
								offset_pd.s_intrpd = System.Math.Round(x.interest, 2);
								offset_pd.s_lfeepd = System.Math.Round(x.late_fee, 2);

								itc_pd.s_pdi = System.Math.Round(x.itc_integrated_tax, 2);
								itc_pd.s_pds = System.Math.Round(x.itc_state_tax, 2);
							} else if (offset_pd.trans_typ == "Cess") {
								offset_pd.cspd = System.Math.Round(x.paid_in_cash, 2);
								offset_pd.cs_intrpd = System.Math.Round(x.interest, 2);

								itc_pd.cs_pdcs = System.Math.Round(x.itc_cess, 2);
							}

							data_off.pdcash.Add(offset_pd);
							data_off.pditc.Add(itc_pd);
						}
					}
					#endregion

					// Any collected validation message stops the call before JSON is produced; the
					// return carries all the messages joined by newlines.
					if (ev_str != "") return new IntegrationRetObject(IntegrationReturnCode.Error, ev_str);
					var data_total = new GSTR3BOutput();
					data_total.data_save = data_save;
					data_total.data_off = data_off;

					// Returns the Save and OffSet sections as one JSON string, under data_save and
					// data_off, inside GSTR3BOutput.
					return new IntegrationRetObject(IntegrationReturnCode.Ok, data_total.ClassToJson());
				}

				/// <summary>
				/// Sends prebuilt Save JSON for the period taken from to_date. Success means only
				/// that the response text contains "reference_id". That reference is not passed
				/// back; the Ok result carries an empty message.
				/// </summary>
				public static IntegrationRetObject UploadGSTR3B(string gst_no, string token, 
					string json_data_save, string to_date, string otp, string gstn_user_name = "") {
					var vld = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
					if (vld.ReturnCode != IntegrationReturnCode.Ok) return vld;

					System.DateTime dt_ = to_date.ToDateTimeFromString();

					// getUrl reports failure through a string that begins with "Error", which is
					// checked just below instead of an exception.
					var url_sav = TaxPro.getUrl(TaxPro.urlType.GSTR3BSave, gst_no, token, "", dt_.Month.ToString("D2") + dt_.Year.ToString(), "", gstn_user_name, "", "");

					if (url_sav.StartsWith("Error")) return new IntegrationRetObject(IntegrationReturnCode.Error, url_sav);
					// The save goes out as a PUT with json_data_save as the body, unchanged.
					string returnString_save = TaxPro.postData(url_sav, json_data_save, TaxPro.requestType.Put);

					if (string.IsNullOrWhiteSpace(returnString_save) || !returnString_save.Contains("reference_id")) {
						return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to upload [Save GSTR3B]");
					}

					return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
				}

				/// <summary>
				/// Requests filing for the period taken from to_date with a GET and no body.
				/// Success is decided by finding "ack_num" in the response; the acknowledgement
				/// itself is not returned.
				/// </summary>
				public static IntegrationRetObject FileGSTR3B(string gst_no, string token,
					string from_date, string to_date, string otp, string gstn_user_name = "") {

					System.DateTime dt_ = to_date.ToDateTimeFromString();

					var url_file = TaxPro.getUrl(TaxPro.urlType.GSTR3BFile, gst_no, token, "", dt_.Month.ToString("D2") + dt_.Year.ToString(), "", gstn_user_name, "", "");

					// A URL-building failure is returned as the error message text, unchanged.
					if (url_file.StartsWith("Error")) return new IntegrationRetObject(IntegrationReturnCode.Error, url_file);
					string returnString_file = TaxPro.postData(url_file, "", TaxPro.requestType.Get);

					if (string.IsNullOrWhiteSpace(returnString_file) || !returnString_file.Contains("ack_num")) {
						return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to file [File GSTR3B]");
					}

					return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
				}

				[System.Runtime.Serialization.DataContract]
				public partial class Save {
					/// <summary>
					/// Each DataMember field is serialised under its own field name, so renaming a
					/// field changes the JSON key.
					/// </summary>
					[System.Runtime.Serialization.DataMember]
					public string gstin;
					[System.Runtime.Serialization.DataMember]
					public string ret_period;

					[System.Runtime.Serialization.DataMember]
					public SupplyDetail31 sup_details;
					[System.Runtime.Serialization.DataMember]
					public SupplyInter32 inter_sup;
					[System.Runtime.Serialization.DataMember]
					public EligibleITC4 itc_elg;
					[System.Runtime.Serialization.DataMember]
					public InwardSupplyDetail5 inward_sup;
					[System.Runtime.Serialization.DataMember]
					public InterestPaid intr_ltfee;

					/// <summary>
					/// Creates every section object, so GetData can set nested fields directly. The
					/// 3.2 lists inside inter_sup are not created here.
					/// </summary>
					public Save() {
						sup_details = new SupplyDetail31();
						inter_sup = new SupplyInter32();
						itc_elg = new EligibleITC4();
						inward_sup = new InwardSupplyDetail5();
						intr_ltfee = new InterestPaid();
					}

					[System.Runtime.Serialization.DataContract]
					public class clsLateFeeDetail {
						public clsLateFeeDetail() {

						}
					}
					//Block 3.1
					[System.Runtime.Serialization.DataContract]
					public class SupplyDetail31 {

						[System.Runtime.Serialization.DataMember]
						public SupplyDetail osup_det;
						[System.Runtime.Serialization.DataMember]
						public SupplyDetail osup_zero;
						[System.Runtime.Serialization.DataMember]
						public SupplyDetail osup_nil_exmp;
						[System.Runtime.Serialization.DataMember]
						public SupplyDetail isup_rev;
						[System.Runtime.Serialization.DataMember]
						public SupplyDetail osup_nongst;

						/// <summary>
						/// All five 3.1 rows exist from construction, so unset rows serialise with
						/// zero amounts instead of being absent.
						/// </summary>
						public SupplyDetail31() {
							osup_det = new SupplyDetail();
							osup_zero = new SupplyDetail();
							osup_nil_exmp = new SupplyDetail();
							isup_rev = new SupplyDetail();
							osup_nongst = new SupplyDetail();
						}

						[System.Runtime.Serialization.DataContract]
						public class SupplyDetail {
							[System.Runtime.Serialization.DataMember]
							public double txval;
							[System.Runtime.Serialization.DataMember]
							public double iamt;
							[System.Runtime.Serialization.DataMember]
							public double camt;
							[System.Runtime.Serialization.DataMember]
							public double samt;
							[System.Runtime.Serialization.DataMember]
							public double csamt;
						}

						[System.Runtime.Serialization.DataContract]
						public class ZeroDetail {
							[System.Runtime.Serialization.DataMember]
							public double txval;
							[System.Runtime.Serialization.DataMember]
							public double iamt;
							[System.Runtime.Serialization.DataMember]
							public double csamt;
						}

						[System.Runtime.Serialization.DataContract]
						public class Detail {
							[System.Runtime.Serialization.DataMember]
							public double txval;
						}
					}

					[System.Runtime.Serialization.DataContract]
					public class SupplyInter32 {
						[System.Runtime.Serialization.DataMember]
						public List<Detail> unreg_details;
						[System.Runtime.Serialization.DataMember]
						public List<Detail> comp_details;
						[System.Runtime.Serialization.DataMember]
						public List<Detail> uin_details;

						[System.Runtime.Serialization.DataContract]
						public class Detail {
							/// <summary>
							/// Two-digit place-of-supply code, produced in GetData by zero-padding
							/// the state code.
							/// </summary>
							[System.Runtime.Serialization.DataMember]
							public string pos;
							[System.Runtime.Serialization.DataMember]
							public double txval;
							[System.Runtime.Serialization.DataMember]
							public double iamt;
						}
					}

					[System.Runtime.Serialization.DataContract]
					public partial class EligibleITC4 {
						/// <summary>
						/// Entries are told apart by their ty string, such as IMPG, IMPS, ISRC, ISD
						/// or OTH, and not by their position in the list.
						/// </summary>
						[System.Runtime.Serialization.DataMember]
						public List<Detail> itc_avl;
						[System.Runtime.Serialization.DataMember]
						public List<Detail> itc_rev;
						[System.Runtime.Serialization.DataMember]
						public NetITCDetail itc_net;
						[System.Runtime.Serialization.DataMember]
						public List<Detail> itc_inelg;
					}
				}
			}
		}
	}
}
