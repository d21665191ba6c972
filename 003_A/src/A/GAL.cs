/*
 * Emits a named node: UR brackets a single context.GR call on the name resolved by context.MR
 * between BW and SW, which share one fresh PYL; AR renders the node as tab-indented text.
 */
using System.Collections.Generic;

namespace A
{
	internal class GAL : UYL
	{
		string name;
		
		public GAL (IList<string> names) : base(names) { }
		
		public string XN
		{
			get { return name; }
			set { name = value; }
		}

		public override void UR (YTL target, KXL context)
		{
			var state = new PYL();
			BW(target, context, state);
			
			context.GR(target, context.MR(XN));
			
			SW(target, context, state);
		}
		
		public override string AR (int indent)
		{
			var builder = new System.Text.StringBuilder();
			builder.Append(new string('\t', indent));
			builder.Append(LJM.EE(35666));
			
			// A null XN leaves the name part out of the rendered text entirely.
			if (XN != null)
			{
				builder.Append(LJM.EE(46448));
				builder.Append(XN);
			}
			
			builder.Append(LJM.EE(41987));
			return builder.ToString();
		}
	}
}
