/*
 * Wraps one required inner SXL pattern: UR runs it between BW and SW, which share a fresh PYL,
 * then either passes ZN.PR and context.FR on or calls target.LE; ZR yields that pattern as the
 * only child.
 */
using System;
using System.Collections.Generic;

namespace A
{
	internal class YAL : UYL
	{
		SXL pattern;
		bool matchText;
		
		public YAL (SXL innerPattern) : base(null)
		{
			if (innerPattern == null) throw new ArgumentNullException(LJM.EE(46502));
			ZN = innerPattern;
		}
		
		/// <summary>
		/// Only this constructor sets AN, so supplying names enables the FR branch of UR.
		/// </summary>
		public YAL (IList<string> names, SXL innerPattern) : base(names)
		{
			if (innerPattern == null) throw new ArgumentNullException(LJM.EE(46502));
			ZN = innerPattern;
			AN = true;
		}
		
		public SXL ZN
		{
			get { return pattern; }
			set { pattern = value; }
		}
		
		public bool AN
		{
			get { return matchText; }
			set { matchText = value; }
		}
		
		public override void UR (YTL target, KXL context)
		{
			var state = new PYL();
			BW(target, context, state);
			
			// Without a non-null context.FR, even a node with AN set falls back to the LE path.
			if (AN && context.FR != null)
			{
				ZN.UR(target, context);
				ZTL.KE(target, ZN.PR);
				target.VR(context.FR);
			}
			else
			{
				ZN.UR(target, context);
				target.LE();
			}
			
			SW(target, context, state);
		}
		
		public override IEnumerable<DAL> ZR
		{
			get { yield return ZN; }
		}
		
		public override string AR (int indent)
		{
			return string.Format(LJM.EE(46487), new string('\t', indent), ZN);
		}
	}
}
