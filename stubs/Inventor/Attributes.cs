// Stand-in for the Inventor API (COM interop, namespace Inventor): named attribute sets on documents and entities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Inventor
{
    public class AttributeSets : InventorCollection<AttributeSet>
    {
        public AttributeSets()
        {
            NameIsUsed = new NameLookup<bool>(get_NameIsUsed);
        }

        public NameLookup<bool> NameIsUsed { get; private set; }

        public bool get_NameIsUsed(string AttributeSetName) { return Items.Any(s => s.Name == AttributeSetName); }

        [IndexerName("ItemByName")]
        public AttributeSet this[string AttributeSetName] { get { return get_Item(AttributeSetName); } }

        public AttributeSet get_Item(string AttributeSetName)
        {
            AttributeSet set = Items.FirstOrDefault(s => s.Name == AttributeSetName);
            if (set == null)
            {
                throw new ArgumentException("No attribute set named " + AttributeSetName);
            }
            return set;
        }

        /// <summary>
        /// CopyWithOwner is ignored, and a name already in use is not refused, so two sets can
        /// share one name. Inventor raises an error for a duplicate set name.
        /// </summary>
        public AttributeSet Add(string AttributeSetName, bool CopyWithOwner = false)
        {
            AttributeSet set = new AttributeSet(AttributeSetName);
            AddItem(set);
            return set;
        }
    }

    public class AttributeSet : InventorCollection<Attribute>
    {
        internal AttributeSet(string name) { Name = name; }

        public string Name { get; private set; }

        public bool get_NameIsUsed(string AttributeName) { return Items.Any(a => a.Name == AttributeName); }

        public Attribute get_Item(string AttributeName)
        {
            Attribute attribute = Items.FirstOrDefault(a => a.Name == AttributeName);
            if (attribute == null)
            {
                throw new ArgumentException("No attribute named " + AttributeName);
            }
            return attribute;
        }
    }

    public class Attribute
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class AttributeSetsEnumerator : InventorCollection<AttributeSet>
    {
        internal AttributeSetsEnumerator(IEnumerable<AttributeSet> items) : base(items) { }
    }

    public class AttributeManager
    {
        readonly Document document;

        internal AttributeManager(Document document) { this.document = document; }

        /// <summary>Attribute sets of the document and its entities whose set name matches ("*" matches any) and
        /// that hold an attribute whose name matches.</summary>
        public AttributeSetsEnumerator FindAttributeSets(string AttributeSetName = "*", string AttributeName = "*", object AttributeValue = null)
        {
            // AttributeValue is never read here. Sets are matched only by set name and attribute
            // name, whereas Inventor also filters on the attribute value.
            IEnumerable<AttributeSets> owners = new[] { document.AttributeSets }.Concat(document.KeyedObjects.OfType<BRepEntity>().Select(e => e.AttributeSets));
            return new AttributeSetsEnumerator(owners.SelectMany(o => o.Items)
                .Where(s => Matches(AttributeSetName, s.Name) && (AttributeName == "*" || s.Items.Any(a => Matches(AttributeName, a.Name)))));
        }

        static bool Matches(string pattern, string name)
        {
            return pattern == "*" || string.Equals(pattern, name, StringComparison.Ordinal);
        }
    }
}
