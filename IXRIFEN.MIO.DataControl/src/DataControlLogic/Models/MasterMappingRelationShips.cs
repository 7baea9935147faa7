/*
 * Pairs a master's make and model with its list of mapping relationships, using plain get/set
 * properties with no change notification.
 */
using IXRIFEN.MIO.DataControl.Models;
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class MasterMappingRelationShips
    {
        private string make;
        private string model;
        private List<MappingRelationship> masterMappingRelationships;
        public string Make
        {
            get
            {
                return make;
            }
            set
            {
                make = value;
            }
        }
        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }
        public List<MappingRelationship> MasterMappingRelationships
        {
            get
            {
                return masterMappingRelationships;
            }
            set
            {
                masterMappingRelationships = value;
            }
        }

        /// <summary>
        /// Make and model come from the MasterInfo's Make and ModelName; the relationship list is
        /// stored as the same reference, not copied.
        /// </summary>
        public MasterMappingRelationShips(MasterInfo mInfo, List<MappingRelationship> mMapRel)
        {
            make = mInfo.Make;
            model = mInfo.ModelName;
            masterMappingRelationships = mMapRel;
        }
    }
}
