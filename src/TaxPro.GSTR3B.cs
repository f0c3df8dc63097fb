/*
 * Describes the GSTR-3B return in two shapes. GSTR3BData carries the ERP's figures grouped by the
 * form's blocks 3.1 to 6.1. GSTR3BOutput, with OffSet and the block classes under Save, gives the
 * nested output shape; its classes are marked DataContract, so a data-contract serializer writes
 * only their DataMember fields. Where constructors exist, they create the rows and lists up front,
 * so callers can set amounts or add rows without null checks. All amounts are doubles, and the
 * enum tags each block 3.2 row with the kind of recipient.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Integration {
	public static partial class GSPIntegrationService {
		public partial class TaxPro {
			public partial class GSTR3B {

				/// <summary>
				/// The members take the default values 0, 1 and 2 in this order, and those numbers
				/// are what gets written wherever the enum goes out as an integer.
				/// </summary>
				public enum GSTR3BInterSupplyMadeTo {
					UnregisteredPerson,
					CompositionTaxablePerson,
					UINHolders
				}

				/// <summary>
				/// The ERP's 3B figures. The rows are created here so callers can assign into them;
				/// InterSupplyDet and offset_detail may stay null.
				/// </summary>
				public class GSTR3BData {
					public string gst_no;
					public string to_date;

					//block 3.1
					public TaxDetail _31A;
					public TaxDetail _31B;
					public TaxDetail _31C;
					public TaxDetail _31D;
					public TaxDetail _31E;

					//block 3.2
					public List<InterSupplyDetail> InterSupplyDet;

					//block 4
					public TaxDetail _4A1;
					public TaxDetail _4A2;
					public TaxDetail _4A3;
					public TaxDetail _4A4;
					public TaxDetail _4A5;
					public TaxDetail _4B1;
					public TaxDetail _4B2;
					public TaxDetail _4C;
					public TaxDetail _4D1;
					public TaxDetail _4D2;

					//block 5
					public double _5A_InterState;
					/// <summary>
					/// Block 5 is kept as four plain amounts rather than TaxDetail rows, each split
					/// into inter-state and intra-state in the same way as
					/// InwardSupplyDetail5.Detail.
					/// </summary>
					public double _5A_IntraState;
					public double _5B_InterState;
					public double _5B_IntraState;

					//block 6.1
					public List<OffSetDetail> offset_detail;

					/// <summary>
					/// Creates all fifteen TaxDetail rows of blocks 3.1 and 4, so a new GSTR3BData
					/// reads zero taxable value and zero tax in every column until a caller assigns
					/// amounts.
					/// </summary>
					public GSTR3BData() {
						_31A = new TaxDetail();
						_31B = new TaxDetail();
						_31C = new TaxDetail();
						_31D = new TaxDetail();
						_31E = new TaxDetail();
						_4A1 = new TaxDetail();
						_4A2 = new TaxDetail();
						_4A3 = new TaxDetail();
						_4A4 = new TaxDetail();
						_4A5 = new TaxDetail();
						_4B1 = new TaxDetail();
						_4B2 = new TaxDetail();
						_4C = new TaxDetail();
						_4D1 = new TaxDetail();
						_4D2 = new TaxDetail();
					}

					/// <summary>
					/// One row of the form: a taxable value and four tax amounts. Because these are
					/// doubles, sums can pick up binary rounding, as 0.1 + 0.2 gives
					/// 0.30000000000000004, unless they are rounded before output.
					/// </summary>
					public class TaxDetail {
						public double taxable;
						public double igst;
						public double cgst;
						public double sgst;
						public double cess;
					}

					/// <summary>
					/// One block 3.2 row, holding a single tax figure rather than the four columns
					/// of TaxDetail. state_code is an int, so a code written with a leading zero,
					/// such as 07, is held as 7.
					/// </summary>
					public class InterSupplyDetail {
						public int state_code;
						public double taxable;
						public double tax;
						/// <summary>
						/// When left unset, this reads as UnregisteredPerson, the enum's zero
						/// value.
						/// </summary>
						public GSTR3BInterSupplyMadeTo supplies_mode_to;
					}

					/// <summary>
					/// trans_typ is one of "Integrated Tax", "Central Tax", "State/UT Tax" or "Cess".
					/// </summary>
					public class OffSetDetail {
						public string trans_typ;
						public double paid_in_cash;
						public double interest;
						public double late_fee;
						public double itc_integrated_tax;
						public double itc_central_tax;
						public double itc_state_tax;
						public double itc_cess;
					}
				}

				/// <summary>
				/// The DataContract attribute makes serialization opt-in: only fields marked
				/// DataMember are written, under their own field names because no Name is given.
				/// </summary>
				[DataContract]
				public class GSTR3BOutput {
					/// <summary>
					/// No constructor here creates either member. An unset one is therefore written
					/// as null, since EmitDefaultValue keeps its default of true.
					/// </summary>
					[DataMember]
					public Save data_save;
					[DataMember]
					public OffSet data_off;
				}

				/// <summary>
				/// OffSet is not partial and has no constructor, so pdcash and pditc stay null
				/// until a caller builds the lists.
				/// </summary>
				[DataContract]
				public class OffSet {
					[DataMember]
					public List<PaidByCash> pdcash;
					[DataMember]
					public List<PaidByCreditITC> pditc;

					/// <summary>
					/// One cash-payment row: two text fields followed by ten doubles. Any amount
					/// left unset defaults to 0 and is written as 0 rather than left out.
					/// </summary>
					[DataContract]
					public class PaidByCash {
						[DataMember]
						public string liab_ldg_id;
						[DataMember]
						public string trans_typ;
						[DataMember]
						public double ipd;
						[DataMember]
						public double cpd;
						[DataMember]
						public double spd;
						[DataMember]
						public double cspd;
						[DataMember]
						public double i_intrpd;
						[DataMember]
						public double c_intrpd;
						[DataMember]
						public double s_intrpd;
						[DataMember]
						public double cs_intrpd;
						[DataMember]
						public double c_lfeepd;
						[DataMember]
						public double s_lfeepd;
					}

					/// <summary>
					/// Eight amounts with no identifying text field, unlike PaidByCash; as there,
					/// any unset amount is written as 0.
					/// </summary>
					[DataContract]
					public class PaidByCreditITC {
						[DataMember]
						public double i_pdi;
						[DataMember]
						public double i_pdc;
						[DataMember]
						public double i_pds;
						[DataMember]
						public double c_pdi;
						[DataMember]
						public double c_pdc;
						[DataMember]
						public double s_pdi;
						[DataMember]
						public double s_pds;
						[DataMember]
						public double cs_pdcs;
					}
				}

				public partial class Save {

					//Block 4
					public partial class EligibleITC4 {
						/// <summary>
						/// Assigns itc_avl, itc_rev, itc_net and itc_inelg, so a new EligibleITC4
						/// starts with three empty lists and a net row of zeros.
						/// </summary>
						public EligibleITC4() {
							itc_avl = new List<Detail>();
							itc_rev = new List<Detail>();
							itc_net = new NetITCDetail();
							itc_inelg = new List<Detail>();
						}

						/// <summary>
						/// The row shape shared by the three lists. It differs from NetITCDetail
						/// only by the text field ty.
						/// </summary>
						[DataContract]
						public class Detail {
							[DataMember]
							public string ty;
							[DataMember]
							public double iamt;
							[DataMember]
							public double camt;
							[DataMember]
							public double samt;
							[DataMember]
							public double csamt;
						}

						[DataContract]
						public class NetITCDetail {
							[DataMember]
							public double iamt;
							[DataMember]
							public double camt;
							[DataMember]
							public double samt;
							[DataMember]
							public double csamt;
						}
					}

					//Block 5
					[DataContract]
					public class InwardSupplyDetail5 {
						[DataMember]
						public List<Detail> isup_details;

						/// <summary>
						/// Because the list is created here, a new object serializes it as an empty
						/// list rather than null. DataContractSerializer does not run constructors
						/// when reading, though, so a reply that lacks this member leaves it null.
						/// </summary>
						public InwardSupplyDetail5() {
							isup_details = new List<Detail>();
						}

						/// <summary>
						/// Each row puts the inter and intra amounts side by side under the text
						/// field ty.
						/// </summary>
						[DataContract]
						public class Detail {
							[DataMember]
							public string ty;
							[DataMember]
							public double inter;
							[DataMember]
							public double intra;
						}
					}

					//Block 5.1
					[DataContract]
					public class InterestPaid {
						[DataMember]
						public Detail intr_details;

						/// <summary>
						/// Creates the detail so that its four amounts are written as 0 when
						/// nothing is set. The constructor is skipped when DataContractSerializer
						/// reads an object back, so a reply that lacks this member leaves it null.
						/// </summary>
						public InterestPaid() {
							intr_details = new Detail();
						}

						[DataContract]
						public class Detail {
							[DataMember]
							public double iamt;
							[DataMember]
							public double camt;
							[DataMember]
							public double samt;
							[DataMember]
							public double csamt;
						}
					}
				}
			}
		}
	}
}
