/*
 * Holds entity fields read from JSON: Populate keeps the object for GetSource and copies Name,
 * UniqueID and GraphicAssetName when present.
 */
using System.Collections.Generic; using UnityEngine.EventSystems; using UnityEngine; namespace IxroNix {
    public class EntityData {

     protected JSONObject source;
        
        public string name;
        public int uniqueID;
        public string graphicAssetName;

        public EntityData(){}
        
        /// <summary>
        /// Returns a new empty list on each read.
        /// </summary>
        protected List<string> preloadableAssetPaths {
            get {
                return new List<string>();
            }
        }
        
        public JSONObject GetSource()
        {
            return source;
        }

        public virtual void Populate(JSONObject source)
        {
            
            this.source = source;

            // Absent fields keep their earlier values rather than being reset.
            if(source.HasField("Name"))
                name = source["Name"].stringValue;

            if(source.HasField("UniqueID"))
                uniqueID = (int)source["UniqueID"].numericValue;
            
            if(source.HasField("GraphicAssetName"))
                graphicAssetName = source["GraphicAssetName"].stringValue;
        }
       
    }
} 
