/*
 * Sorts the objects affected by dropping a SQL Server object into three categories: objects that
 * restrict the drop, objects left inoperative, and objects dropped in cascade. GetTrlCategory
 * reads the category-name dictionary that FillRootCategories fills, and its lookups throw
 * KeyNotFoundException until that has happened. Classification checks triggers first, then schema
 * binding, tables, and users under a login, and defaults to inoperative.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera
{
    /// <summary>
    /// SqlServerPlugin drop impact controller class.
    /// </summary>
    public class SSDropImpactController : DropImpactController
    {
        /// <summary>
        /// Drop impact controller section names.
        /// </summary>
        private enum Categories
        {
            RestrictedDropObjects = 0,
            InoperativeObjects    = 1,
            CascadedObjects       = 2
        };

        /// <summary>
        /// Category-name relation. 
        /// </summary>
        private Dictionary<Categories, string> categories = new Dictionary<Categories, string>();

        /// <summary>
        /// Initializes object categories dictionary. 
        /// </summary>
        protected override void FillRootCategories()
        {
            // These strings serve both as the root category labels and as the values
            // GetTrlCategory returns, so matching depends on reading them from this one
            // dictionary.
            categories[Categories.RestrictedDropObjects] = Global.GetString(typeof(SSDropImpactController), "Objects restricting drop");
            categories[Categories.InoperativeObjects] = Global.GetString(typeof(SSDropImpactController), "Inoperative objects");
            categories[Categories.CascadedObjects] = Global.GetString(typeof(SSDropImpactController), "Cascaded objects");
       
            AddRootCategory(categories[Categories.RestrictedDropObjects], 330);
            AddRootCategory(categories[Categories.InoperativeObjects], 199);
            AddRootCategory(categories[Categories.CascadedObjects], 191);
        }

        /// <summary>
        /// Gets TRL category by item object. 
        /// </summary>
        protected override string GetTrlCategory(ITrl usedByTrl, ITrl trl)
        {
            Quest.Toad.SqlServer.Trl.ITrlSchemaBounded schemaBounded = trl as Quest.Toad.SqlServer.Trl.ITrlSchemaBounded;

            // explicitly handle Trigger types 
            if (trl.Parser.Type == "TRIGGER")
            {
              return categories[Categories.CascadedObjects];
            }
            // handle 'restrictive' objects - if a table has an explicit dependence we classify it as restrictive object.
            if( (schemaBounded != null && schemaBounded.SchemaBinding) ||
                (trl.Parser.Type == "TABLE") ||
                ((usedByTrl.Parser.Type == "LOGIN") && (trl.Parser.Type == "USER"))
              )
              {
                return categories[Categories.RestrictedDropObjects];
              }
            // ...all other classify as inoperative objects
            return categories[Categories.InoperativeObjects];
        }

        /// <summary>
        /// Gets display name. 
        /// </summary>
        protected override string GetDisplayName(ITrl trl, ITrl rootTrl)
        {
          // For a user shown under a login, the name is schema plus database object: Schema "s"
          // and DatabaseObject "db" give "s.db". An empty DatabaseObject falls back to the base
          // name.
          if(rootTrl.Parser.Type == "LOGIN" && (trl.Parser.Type == "USER") &&
             !String.IsNullOrEmpty(trl.Parser.DatabaseObject))
          {
            return trl.Parser.Schema + "." + trl.Parser.DatabaseObject;
          }
          return base.GetDisplayName(trl, rootTrl);

        }
    }
}
