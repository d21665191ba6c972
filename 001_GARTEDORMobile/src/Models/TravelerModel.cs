/*
 * One traveler with an index, an id, a name and the fields to show. Assigning TravelerFields keeps
 * only the fields listed for the "TripSupervision" screen. The getter therefore returns that
 * filtered list, which is empty if nothing matched, and returns null only before the first
 * assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARTEDOR.Mobile.Models
{
    public class TravelerModel : Model
    {
        private int _index;
        private int _travelerId;
        private string _travelerName;
        private List<TravelerFieldModel> _travelerFields;

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                    return;

                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        public int TravelerId
        {
            get { return _travelerId; }
            set
            {
                if (_travelerId == value)
                    return;

                _travelerId = value;
                OnPropertyChanged(nameof(TravelerId));
            }
        }

        public string TravelerName
        {
            get { return _travelerName; }
            set 
            { 
                if (string.Equals(_travelerName, value, StringComparison.Ordinal))
                    return; 
                
                SetProperty(ref _travelerName, value); 
            }
        }

        public List<TravelerFieldModel> TravelerFields
        {
            get { return _travelerFields; }
            set
            {
                if (Equals(_travelerFields, value))
                    return;
                
                // Screen names match ordinally, ignoring case: given three fields where only one
                // lists "tripsupervision", one field is kept. A null list, a field with null
                // DisplayScreens or a screen with a null name throws here.
                var fields = value.Where(t =>
                        t.DisplayScreens.Any(s => s.Screen.Equals("TripSupervision", StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                // The stored list is always a new one, so assigning the original list again passes
                // the equality check and is filtered once more.
                SetProperty(ref _travelerFields, fields.Any() ? fields : new List<TravelerFieldModel>());
            }
        }
    }
}
