/*
 * Keeps a set of names and works out cached flags from it. Adding a name with XI or setting RI
 * marks the cache stale, and JI rebuilds it on the next read of ZI or TI. DI and CI combine those
 * flags with a name lookup or an explicit setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace A
{
    /// <summary>
    /// Tracks a set of names and flags derived from them.
    /// </summary>
    internal class ACO
    {
        /// <summary>
        /// False after any change to names or RI, so the next read of ZI or TI recomputes both
        /// flags.
        /// </summary>
        private bool isUpToDate;
        private bool secondaryFlag;
        private bool primaryFlag;
        private bool matchesAll;
        private bool explicitFlag;
        private HashSet<string> names = new HashSet<string>();

        public ACO()
        {
        }



        public void XI(string name)
        {
            if (name == null)
                throw new ArgumentNullException(GNO.AI(5630));

            // The HashSet ignores duplicates, but the cache is still marked stale.
            this.names.Add(name);
            isUpToDate = false;
        }
        public bool DI(string name)
        {
            if (name == null)
                throw new ArgumentNullException(GNO.AI(5630));
            if (ZI)
                return true;
            if (RI)
                return true;

            return this.names.Contains(name);
        }



        public bool TI
        {
            get
            {
                JI();
                return secondaryFlag;
            }
        }

        public bool ZI
        {
            get
            {
                JI();
                return primaryFlag;
            }
        }

        private void JI()
        {
            if (!isUpToDate)
            {
                // primaryFlag is set first because secondaryFlag includes it; with RI true both
                // become true whatever the set holds.
                primaryFlag = RI || names.Contains(GNO.AI(755));
                secondaryFlag = primaryFlag || names.Contains(GNO.AI(13354));
                isUpToDate = true;
            }
        }

        public bool RI
        {
            get
            {
                return matchesAll;
            }
            set
            {
                matchesAll = value;
                isUpToDate = false;
            }
        }

        public bool CI
        {
            get
            {
                // Setting CI to false still reads true while ZI is true.
                return explicitFlag || ZI;
            }
            set
            {
                explicitFlag = value;
            }
        }
    }
}
