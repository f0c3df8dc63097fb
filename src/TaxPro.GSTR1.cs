/*
 * Declares part of the GSTR-1 input as eleven list fields of row objects, named after sections of
 * the return; this part of the partial class creates none of them, so each starts out null unless
 * some other code assigns it.
 */
using System.Collections.Generic;

namespace Integration {
	public static partial class GSPIntegrationService {
		public partial class TaxPro {
			public partial class GSTR1 {
				public partial class GSTR1_JSON_Input {
					public List<B2BInvoiceDetail> b2b;
					public List<B2CLarge> b2cl;
					public List<B2CSmall> b2cs;
					public List<NilRatesSupplies> nil_rates_supplies;
					public List<ExportsSummary> exp;
					public List<CreditDebitNote> cdnr;
					public List<CreditDebitNoteUnReg> cdnur;
					public List<HSNSummary> hsn;
					public List<TaxLiabilty> taxliab;
					public List<AdvanceAdjusted> adv_adj;
					public List<DocumentSummary> doc_summ;
				}
			}
		}
	}
}
