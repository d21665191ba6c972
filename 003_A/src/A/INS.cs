/*
 * Defines a fixed table of descriptors, each pairing a token with a precedence, an associativity,
 * a DSS value and an optional secondary token with its own precedence. Each static readonly field
 * is built by the private constructor during type initialization. The constructor checks the flag
 * combination, turns flag bits into booleans, derives three precedence values and appends the
 * instance to a shared list. AY exposes that list in declaration order. YY tests a count against
 * the flag-derived slots, allowing one slot to be left out when PY is set.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    internal sealed class INS
    {

        /// <summary>
        /// This must stay above the static readonly fields, because C# runs static initializers in
        /// text order; if it were declared below them, each constructor's Add would run against a
        /// null list and type initialization would fail.
        /// </summary>
        private static List<INS> allInstances = new List<INS>();

        public DSS UQ
        {
            get;
            private set;
        }

        public SSS CQ
        {
            get;
            private set;
        }

        public SSS KQ
        {
            get;
            private set;
        }

        /// <summary>
        /// Always the primary precedence passed to the constructor, never overridden.
        /// </summary>
        public int MQ
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts as the primary precedence and is replaced by secondaryPrecedence only when DQ is
        /// set and secondaryPrecedence is at least zero. For EX (18, PX, secondary 0) this gives 0
        /// while MQ stays 18.
        /// </summary>
        public int BQ
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts as the primary precedence and is replaced by secondaryPrecedence only when IY is
        /// set and secondaryPrecedence is at least zero.
        /// </summary>
        public int HQ
        {
            get;
            private set;
        }

        public OSS OQ
        {
            get;
            private set;
        }

        /// <summary>
        /// JQ, DQ, IY and PY are copied from the IX, PX, AX and WX flag bits respectively.
        /// </summary>
        public bool JQ
        {
            get;
            private set;
        }

        public bool DQ
        {
            get;
            private set;
        }

        public bool IY
        {
            get;
            private set;
        }

        public bool PY
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of slots marked by JQ, DQ and IY, from 0 to 3. For UX (IX|PX|WX) this is 2.
        /// </summary>
        public int QY
        {
            get
            {
                return (this.JQ ? 1 : 0) + (this.DQ ? 1 : 0) + (this.IY ? 1 : 0);
            }
        }

        /// <summary>
        /// Rejects a null token and any flag combination the checks below rule out, so a bad table
        /// entry fails when the type is first used rather than later.
        /// </summary>
        private INS(SSS token, int precedence, JSS flags, OSS associativity, DSS type, SSS secondaryToken = null, int secondaryPrecedence = -1)
        {
            if(token == null)
            {
                throw new ArgumentNullException(XRS.XX(43232)); 
            }
            // This compares references only, so a secondary token that is equal but a distinct
            // object passes.
            if(object.ReferenceEquals(token, secondaryToken))
            {
                throw new ArgumentException(XRS.XX(43243)); 
            }
            // At least one bit of the JSS.YX mask must be present in flags.
            if((flags & JSS.YX) == 0)
            {
                throw new ArgumentException(XRS.XX(43330)); 
            }
            // AX and WX each need a secondary token, and WX also needs PX, so PY being true always
            // implies DQ is true.
            if(secondaryToken == null && (flags & JSS.AX) != 0)
            {
                throw new ArgumentException(XRS.XX(43417)); 
            }
            if(secondaryToken == null && (flags & JSS.WX) != 0)
            {
                throw new ArgumentException(XRS.XX(43567)); 
            }
            if((flags & JSS.WX) != 0 && (flags & JSS.PX) == 0)
            {
                throw new ArgumentException(XRS.XX(43717)); 
            }
            this.CQ = token;
            this.JQ = (flags & JSS.IX) != 0;
            this.DQ = (flags & JSS.PX) != 0;
            this.OQ = associativity;
            this.UQ = type;
            this.KQ = secondaryToken;
            this.IY = (flags & JSS.AX) != 0;
            this.PY = (flags & JSS.WX) != 0;
            int value;
            // The chained assignment seeds BQ, HQ and MQ with the same primary precedence before
            // the optional overrides.
            this.BQ = value = this.HQ = precedence;
            this.MQ = value;
            if(secondaryPrecedence >= 0)
            {
                if(this.DQ)
                {
                    this.BQ = secondaryPrecedence; 
                }
            }
            // When both DQ and IY are set, the same secondaryPrecedence overrides both BQ and HQ.
            if(secondaryPrecedence >= 0)
            {
                if(this.IY)
                {
                    this.HQ = secondaryPrecedence; 
                }
            }
            // Registration happens last, so an instance is listed only if every check above
            // passed.
            INS.allInstances.Add(this);
        }

        /// <summary>
        /// Without PY the count must equal QY exactly. With PY, the DQ slot is optional.
        /// </summary>
        public bool YY(int count)
        {
            if(!this.PY)
            {
                return count == ((this.JQ ? 1 : 0) + (this.DQ ? 1 : 0) + (this.IY ? 1 : 0)); 
            }
            else
            {
                // With PY set, DQ is guaranteed true, so the second alternative equals QY and the
                // first equals QY minus one. For UX, counts 1 and 2 both return true.
                return count == ((this.JQ ? 1 : 0) + (this.IY ? 1 : 0)) || count == ((this.JQ ? 1 : 0) + 1 + (this.IY ? 1 : 0)); 
            }
        }

        /// <summary>
        /// Yields every instance in field declaration order, from EX down to LQ.
        /// </summary>
        public static IEnumerable<INS> AY
        {
            get
            {
                return allInstances;
            }
        }

        public static readonly INS EX = new INS(TSS.DQ, 18, JSS.PX, OSS.IX, DSS.IX, TSS.IY, 0);

        public static readonly INS VX = new INS(TSS.PY, 17, JSS.YX, OSS.IX, DSS.XX, TSS.QY, 0);

        public static readonly INS LX = new INS(TSS.BA, 17, JSS.YX, OSS.IX, DSS.PX, null, -1);

        /// <summary>
        /// Shares its token TSS.DQ with EX. The token alone does not pick one entry; the flags and
        /// precedence tell them apart.
        /// </summary>
        public static readonly INS UX = new INS(TSS.DQ, 17, JSS.IX | JSS.PX | JSS.WX, OSS.IX, DSS.QX, TSS.IY, 0);

        public static readonly INS CX = new INS(XSS.KX, 16, JSS.PX, OSS.XX, DSS.YX, null, -1);

        /// <summary>
        /// TSS.CY appears again in JX with PX at precedence 14, as do TSS.KY in MX and DX, TSS.EY
        /// in XP and FP, and TSS.VY in PP and SP.
        /// </summary>
        public static readonly INS KX = new INS(TSS.CY, 15, JSS.IX, OSS.IX, DSS.AX, null, -1);

        public static readonly INS MX = new INS(TSS.KY, 15, JSS.IX, OSS.IX, DSS.GX, null, -1);

        public static readonly INS BX = new INS(XSS.FX, 14, JSS.PX, OSS.XX, DSS.WX, null, -1);

        public static readonly INS HX = new INS(XSS.PP, 14, JSS.PX, OSS.XX, DSS.FX, null, -1);

        public static readonly INS OX = new INS(XSS.DX, 14, JSS.PX, OSS.XX, DSS.SX, null, -1);

        public static readonly INS JX = new INS(TSS.CY, 14, JSS.PX, OSS.XX, DSS.NX, null, -1);

        public static readonly INS DX = new INS(TSS.KY, 14, JSS.PX, OSS.XX, DSS.ZX, null, -1);

        public static readonly INS XP = new INS(TSS.EY, 14, JSS.PX, OSS.XX, DSS.EX, null, -1);

        public static readonly INS PP = new INS(TSS.VY, 14, JSS.PX, OSS.XX, DSS.VX, null, -1);

        public static readonly INS QP = new INS(TSS.IA, 14, JSS.PX, OSS.XX, DSS.LX, null, -1);

        public static readonly INS YP = new INS(TSS.XA, 14, JSS.PX, OSS.XX, DSS.UX, null, -1);

        public static readonly INS AP = new INS(TSS.LY, 13, JSS.YX, OSS.IX, DSS.CX, null, -1);

        public static readonly INS TP = new INS(TSS.HA, 13, JSS.YX, OSS.IX, DSS.KX, null, -1);

        public static readonly INS GP = new INS(TSS.UY, 13, JSS.YX, OSS.IX, DSS.MX, null, -1);

        public static readonly INS FP = new INS(TSS.EY, 12, JSS.YX, OSS.IX, DSS.BX, null, -1);

        public static readonly INS SP = new INS(TSS.VY, 12, JSS.YX, OSS.IX, DSS.HX, null, -1);

        public static readonly INS NP = new INS(TSS.MY, 11, JSS.YX, OSS.IX, DSS.OX, null, -1);

        public static readonly INS ZP = new INS(TSS.BY, 11, JSS.YX, OSS.IX, DSS.JX, null, -1);

        public static readonly INS RP = new INS(TSS.HY, 11, JSS.YX, OSS.IX, DSS.DX, null, -1);

        public static readonly INS EP = new INS(TSS.TY, 10, JSS.YX, OSS.IX, DSS.XP, null, -1);

        public static readonly INS VP = new INS(TSS.WY, 10, JSS.YX, OSS.IX, DSS.PP, null, -1);

        public static readonly INS LP = new INS(TSS.GY, 10, JSS.YX, OSS.IX, DSS.QP, null, -1);

        public static readonly INS UP = new INS(TSS.FY, 10, JSS.YX, OSS.IX, DSS.YP, null, -1);

        public static readonly INS CP = new INS(XSS.CX, 10, JSS.YX, OSS.IX, DSS.AP, null, -1);

        public static readonly INS KP = new INS(XSS.UX, 10, JSS.YX, OSS.IX, DSS.TP, null, -1);

        public static readonly INS MP = new INS(TSS.SY, 9, JSS.YX, OSS.IX, DSS.GP, null, -1);

        public static readonly INS BP = new INS(TSS.NY, 9, JSS.YX, OSS.IX, DSS.FP, null, -1);

        public static readonly INS HP = new INS(TSS.ZY, 9, JSS.YX, OSS.IX, DSS.SP, null, -1);

        public static readonly INS OP = new INS(TSS.RY, 9, JSS.YX, OSS.IX, DSS.NP, null, -1);

        public static readonly INS JP = new INS(TSS.OY, 8, JSS.YX, OSS.IX, DSS.ZP, null, -1);

        public static readonly INS DP = new INS(TSS.DY, 7, JSS.YX, OSS.IX, DSS.RP, null, -1);

        public static readonly INS IQ = new INS(TSS.JY, 6, JSS.YX, OSS.IX, DSS.EP, null, -1);

        public static readonly INS XQ = new INS(TSS.PA, 5, JSS.YX, OSS.IX, DSS.VP, null, -1);

        public static readonly INS PQ = new INS(TSS.QA, 4, JSS.YX, OSS.IX, DSS.LP, null, -1);

        /// <summary>
        /// One of the entries given a secondary token and a non-negative secondaryPrecedence.
        /// Whether 2 replaces BQ or HQ depends on which bits JSS.GX carries.
        /// </summary>
        public static readonly INS QQ = new INS(TSS.YA, 3, JSS.GX, OSS.XX, DSS.UP, TSS.GA, 2);

        public static readonly INS YQ = new INS(TSS.WA, 2, JSS.YX, OSS.XX, DSS.CP, null, -1);

        public static readonly INS AQ = new INS(TSS.SA, 2, JSS.YX, OSS.XX, DSS.KP, null, -1);

        public static readonly INS TQ = new INS(TSS.UA, 2, JSS.YX, OSS.XX, DSS.MP, null, -1);

        public static readonly INS GQ = new INS(TSS.CA, 2, JSS.YX, OSS.XX, DSS.BP, null, -1);

        public static readonly INS WQ = new INS(TSS.KA, 2, JSS.YX, OSS.XX, DSS.HP, null, -1);

        public static readonly INS FQ = new INS(TSS.OA, 2, JSS.YX, OSS.XX, DSS.OP, null, -1);

        public static readonly INS SQ = new INS(TSS.RA, 2, JSS.YX, OSS.XX, DSS.JP, null, -1);

        public static readonly INS NQ = new INS(TSS.ZA, 2, JSS.YX, OSS.XX, DSS.DP, null, -1);

        public static readonly INS ZQ = new INS(TSS.EA, 2, JSS.YX, OSS.XX, DSS.IQ, null, -1);

        public static readonly INS RQ = new INS(TSS.VA, 2, JSS.YX, OSS.XX, DSS.XQ, null, -1);

        public static readonly INS EQ = new INS(TSS.NA, 2, JSS.YX, OSS.XX, DSS.PQ, null, -1);

        public static readonly INS VQ = new INS(TSS.LA, 2, JSS.YX, OSS.XX, DSS.QQ, null, -1);

        /// <summary>
        /// The lowest precedence in the table, at 1. Primary precedences range from 18 in EX down
        /// to this entry.
        /// </summary>
        public static readonly INS LQ = new INS(TSS.AY, 1, JSS.YX, OSS.IX, DSS.YQ, null, -1);
    }
}
