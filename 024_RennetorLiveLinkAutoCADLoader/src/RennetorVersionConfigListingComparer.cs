/*
 * Treats two versions as equal when their ConfigListing strings match exactly and
 * case-sensitively; the hash uses the same field, so the two stay consistent.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System;
	using System.Collections.Generic;

	public class RennetorVersionConfigListingComparer : IEqualityComparer<RennetorVersion>
	{
		public bool Equals(RennetorVersion x, RennetorVersion y)
		{
			return x.ConfigListing.Equals(y.ConfigListing);
		}

		public int GetHashCode(RennetorVersion obj)
		{
			return obj.ConfigListing.GetHashCode();
		}
	}
}
