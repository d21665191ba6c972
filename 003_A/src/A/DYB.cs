/*
 * Builds a fixed table of DYB descriptors. Each one pairs an LYB token, and optionally a second
 * token, with a precedence, an FYB associativity, a QYB type and operand flags. Every public
 * static field goes through the private constructor, which validates the flags, derives three
 * precedence values and appends the instance to a shared static list that ZE exposes. Callers read
 * each descriptor through read-only properties and use LE to test whether a given number of
 * operands fits it.
 */
namespace A
{
	internal sealed class DYB
	{
		/// <summary>
		/// Must stay above the static DYB fields. C# runs static initializers in textual order, so
		/// moving this below them would leave it null when the first constructor calls Add. Entries
		/// land in it in declaration order.
		/// </summary>
		private static System.Collections.Generic.List<DYB> allOperators = new System.Collections.Generic.List<DYB>();

		/// <summary>
		/// Arguments are token, precedence, flags, associativity and type, then an optional
		/// secondary token and a secondary precedence. A secondary precedence of -1 means no
		/// override. The entries below are declared in non-increasing precedence, from 18 down to
		/// 1.
		/// </summary>
		public static readonly DYB KC = new DYB(EYB.EE, 18, NYB.MC, FYB.VC, QYB.VC, EYB.RE, 0);

		public static readonly DYB WC = new DYB(EYB.PE, 17, NYB.EC, FYB.VC, QYB.CC, EYB.HE, 0);

		public static readonly DYB SC = new DYB(EYB.NR, 17, NYB.EC, FYB.VC, QYB.MC, null, -1);

		public static readonly DYB JC = new DYB(EYB.EE, 17, NYB.VC | NYB.MC | NYB.AC, FYB.VC, QYB.XC, EYB.RE, 0);

		public static readonly DYB FC = new DYB(TGB.NC, 16, NYB.MC, FYB.CC, QYB.EC, null, -1);

		public static readonly DYB NC = new DYB(EYB.NE, 15, NYB.VC, FYB.VC, QYB.LC, null, -1);

		public static readonly DYB QC = new DYB(EYB.QE, 15, NYB.VC, FYB.VC, QYB.ZC, null, -1);

		public static readonly DYB DC = new DYB(TGB.UC, 14, NYB.MC, FYB.CC, QYB.AC, null, -1);

		public static readonly DYB TC = new DYB(TGB.EM, 14, NYB.MC, FYB.CC, QYB.UC, null, -1);

		public static readonly DYB VM = new DYB(TGB.MM, 14, NYB.MC, FYB.CC, QYB.YC, null, -1);

		public static readonly DYB CM = new DYB(EYB.NE, 14, NYB.MC, FYB.CC, QYB.OC, null, -1);

		public static readonly DYB MM = new DYB(EYB.QE, 14, NYB.MC, FYB.CC, QYB.BC, null, -1);

		public static readonly DYB XM = new DYB(EYB.WE, 14, NYB.MC, FYB.CC, QYB.KC, null, -1);

		public static readonly DYB EM = new DYB(EYB.SE, 14, NYB.MC, FYB.CC, QYB.WC, null, -1);

		public static readonly DYB RM = new DYB(EYB.ER, 14, NYB.MC, FYB.CC, QYB.SC, null, -1);

		public static readonly DYB PM = new DYB(EYB.RR, 14, NYB.MC, FYB.CC, QYB.JC, null, -1);

		public static readonly DYB HM = new DYB(EYB.JE, 13, NYB.EC, FYB.VC, QYB.FC, null, -1);

		public static readonly DYB LM = new DYB(EYB.QR, 13, NYB.EC, FYB.VC, QYB.NC, null, -1);

		public static readonly DYB ZM = new DYB(EYB.FE, 13, NYB.EC, FYB.VC, QYB.QC, null, -1);

		public static readonly DYB AM = new DYB(EYB.WE, 12, NYB.EC, FYB.VC, QYB.DC, null, -1);

		public static readonly DYB UM = new DYB(EYB.SE, 12, NYB.EC, FYB.VC, QYB.TC, null, -1);

		public static readonly DYB GM = new DYB(EYB.DE, 11, NYB.EC, FYB.VC, QYB.VM, null, -1);

		public static readonly DYB YM = new DYB(EYB.TE, 11, NYB.EC, FYB.VC, QYB.CM, null, -1);

		public static readonly DYB OM = new DYB(EYB.VR, 11, NYB.EC, FYB.VC, QYB.MM, null, -1);

		public static readonly DYB BM = new DYB(EYB.AE, 10, NYB.EC, FYB.VC, QYB.XM, null, -1);

		public static readonly DYB IM = new DYB(EYB.GE, 10, NYB.EC, FYB.VC, QYB.EM, null, -1);

		public static readonly DYB KM = new DYB(EYB.UE, 10, NYB.EC, FYB.VC, QYB.RM, null, -1);

		public static readonly DYB WM = new DYB(EYB.YE, 10, NYB.EC, FYB.VC, QYB.PM, null, -1);

		public static readonly DYB SM = new DYB(TGB.FC, 10, NYB.EC, FYB.VC, QYB.HM, null, -1);

		public static readonly DYB JM = new DYB(TGB.JC, 10, NYB.EC, FYB.VC, QYB.LM, null, -1);

		public static readonly DYB FM = new DYB(EYB.OE, 9, NYB.EC, FYB.VC, QYB.ZM, null, -1);

		public static readonly DYB NM = new DYB(EYB.BE, 9, NYB.EC, FYB.VC, QYB.AM, null, -1);

		public static readonly DYB QM = new DYB(EYB.IE, 9, NYB.EC, FYB.VC, QYB.UM, null, -1);

		public static readonly DYB TM = new DYB(EYB.KE, 9, NYB.EC, FYB.VC, QYB.GM, null, -1);

		public static readonly DYB VX = new DYB(EYB.CR, 8, NYB.EC, FYB.VC, QYB.YM, null, -1);

		public static readonly DYB CX = new DYB(EYB.XR, 7, NYB.EC, FYB.VC, QYB.OM, null, -1);

		public static readonly DYB XX = new DYB(EYB.MR, 6, NYB.EC, FYB.VC, QYB.BM, null, -1);

		public static readonly DYB EX = new DYB(EYB.PR, 5, NYB.EC, FYB.VC, QYB.IM, null, -1);

		public static readonly DYB PX = new DYB(EYB.HR, 4, NYB.EC, FYB.VC, QYB.KM, null, -1);

		public static readonly DYB HX = new DYB(EYB.LR, 3, NYB.ZC, FYB.CC, QYB.WM, EYB.ZR, 2);

		public static readonly DYB LX = new DYB(EYB.UR, 2, NYB.EC, FYB.CC, QYB.SM, null, -1);

		public static readonly DYB ZX = new DYB(EYB.GR, 2, NYB.EC, FYB.CC, QYB.JM, null, -1);

		public static readonly DYB AX = new DYB(EYB.SR, 2, NYB.EC, FYB.CC, QYB.FM, null, -1);

		public static readonly DYB UX = new DYB(EYB.JR, 2, NYB.EC, FYB.CC, QYB.NM, null, -1);

		public static readonly DYB GX = new DYB(EYB.FR, 2, NYB.EC, FYB.CC, QYB.QM, null, -1);

		public static readonly DYB YX = new DYB(EYB.DR, 2, NYB.EC, FYB.CC, QYB.TM, null, -1);

		public static readonly DYB OX = new DYB(EYB.BR, 2, NYB.EC, FYB.CC, QYB.VX, null, -1);

		public static readonly DYB BX = new DYB(EYB.OR, 2, NYB.EC, FYB.CC, QYB.CX, null, -1);

		public static readonly DYB IX = new DYB(EYB.IR, 2, NYB.EC, FYB.CC, QYB.XX, null, -1);

		public static readonly DYB KX = new DYB(EYB.KR, 2, NYB.EC, FYB.CC, QYB.EX, null, -1);

		public static readonly DYB WX = new DYB(EYB.YR, 2, NYB.EC, FYB.CC, QYB.PX, null, -1);

		public static readonly DYB SX = new DYB(EYB.WR, 2, NYB.EC, FYB.CC, QYB.HX, null, -1);

		public static readonly DYB JX = new DYB(EYB.ZE, 1, NYB.EC, FYB.VC, QYB.LX, null, -1);

		/// <summary>
		/// These backing fields are written only through private setters called from the
		/// constructor, so each descriptor is fixed once created.
		/// </summary>
		private QYB operatorType;

		private LYB token;

		private LYB secondaryToken;

		private int precedence;

		private int secondaryPrecedence;

		private int tertiaryPrecedence;

		private FYB associativity;

		private bool hasLeftOperand;

		private bool hasRightOperand;

		private bool hasSecondaryRightOperand;

		private bool isRightOperandOptional;

		public QYB FX
		{
			get
			{
				return operatorType;
			}
			private set
			{
				operatorType = value;
			}
		}

		public LYB NX
		{
			get
			{
				return token;
			}
			private set
			{
				token = value;
			}
		}

		public LYB QX
		{
			get
			{
				return secondaryToken;
			}
			private set
			{
				secondaryToken = value;
			}
		}

		public int DX
		{
			get
			{
				return precedence;
			}
			private set
			{
				precedence = value;
			}
		}

		public int VE
		{
			get
			{
				return secondaryPrecedence;
			}
			private set
			{
				secondaryPrecedence = value;
			}
		}

		public int CE
		{
			get
			{
				return tertiaryPrecedence;
			}
			private set
			{
				tertiaryPrecedence = value;
			}
		}

		public FYB ME
		{
			get
			{
				return associativity;
			}
			private set
			{
				associativity = value;
			}
		}

		public bool XE
		{
			get
			{
				return hasLeftOperand;
			}
			private set
			{
				hasLeftOperand = value;
			}
		}

		public bool EE
		{
			get
			{
				return hasRightOperand;
			}
			private set
			{
				hasRightOperand = value;
			}
		}

		public bool RE
		{
			get
			{
				return hasSecondaryRightOperand;
			}
			private set
			{
				hasSecondaryRightOperand = value;
			}
		}

		public bool PE
		{
			get
			{
				return isRightOperandOptional;
			}
			private set
			{
				isRightOperandOptional = value;
			}
		}

		/// <summary>
		/// Counts the operand positions marked in the flags. For an entry with PE set, this
		/// includes the right operand even though LE also accepts a count without it.
		/// </summary>
		public int HE
		{
			get
			{
				return (XE ? 1 : 0) + (EE ? 1 : 0) + (RE ? 1 : 0);
			}
		}

		/// <summary>
		/// Yields every constructed descriptor in declaration order, which here means descending
		/// DX.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<DYB> ZE
		{
			get
			{
				return allOperators;
			}
		}

		/// <summary>
		/// Only code inside this class can construct a DYB, so the static fields above are the only
		/// instances. Any throw here happens during static initialization and surfaces as a
		/// TypeInitializationException on first use of DYB.
		/// </summary>
		private DYB(LYB token, int precedence, NYB flags, FYB associativity, QYB type, LYB secondaryToken = null, int secondaryPrecedence = -1)
		{
			if (token == null)
			{
				throw new System.ArgumentNullException(TBB.CC(43232));
			}
			// The primary and secondary tokens must be different objects; reference identity is
			// compared, not equality.
			if (object.ReferenceEquals(token, secondaryToken))
			{
				throw new System.ArgumentException(TBB.CC(43243));
			}
			// Flags must share at least one bit with NYB.EC, otherwise construction fails.
			if ((flags & NYB.EC) == 0)
			{
				throw new System.ArgumentException(TBB.CC(43330));
			}
			// NYB.LC and NYB.AC both need a secondary token. NYB.AC additionally needs NYB.MC, so
			// every descriptor with PE set also has EE set.
			if (secondaryToken == null && (flags & NYB.LC) != 0)
			{
				throw new System.ArgumentException(TBB.CC(43417));
			}
			if (secondaryToken == null && (flags & NYB.AC) != 0)
			{
				throw new System.ArgumentException(TBB.CC(43567));
			}
			if ((flags & NYB.AC) != 0 && (flags & NYB.MC) == 0)
			{
				throw new System.ArgumentException(TBB.CC(43717));
			}
			NX = token;
			XE = ((flags & NYB.VC) != 0);
			EE = ((flags & NYB.MC) != 0);
			ME = associativity;
			FX = type;
			QX = secondaryToken;
			RE = ((flags & NYB.LC) != 0);
			PE = ((flags & NYB.AC) != 0);
			// All three precedences start at the primary value. For example, precedence 17 with
			// secondary precedence 0, EE set and RE clear gives DX 17, VE 0 and CE 17. A negative
			// secondary precedence leaves all three equal.
			int assigned;
			VE = (assigned = (CE = precedence));
			DX = assigned;
			if (secondaryPrecedence >= 0 && EE)
			{
				VE = secondaryPrecedence;
			}
			if (secondaryPrecedence >= 0 && RE)
			{
				CE = secondaryPrecedence;
			}
			// Registration comes after every check, so only descriptors that passed validation
			// reach the list.
			allOperators.Add(this);
		}

		/// <summary>
		/// Checks an operand count against the flags. When PE is not set, the count must equal HE
		/// exactly.
		/// </summary>
		public bool LE(int operandCount)
		{
			if (PE)
			{
				// With PE set, the right operand may be absent. For example, with XE and RE both
				// true, this branch accepts 2 and the next line accepts 3.
				if (operandCount == (XE ? 1 : 0) + (RE ? 1 : 0))
				{
					return true;
				}
				// Counts the right operand as present. EE is always true on this path because the
				// constructor rejects NYB.AC without NYB.MC.
				return operandCount == ((XE ? 1 : 0) + 1 + ((!RE) ? 0 : 1));
			}
			return operandCount == ((XE ? 1 : 0) + (EE ? 1 : 0) + ((!RE) ? 0 : 1));
		}
	}
}
