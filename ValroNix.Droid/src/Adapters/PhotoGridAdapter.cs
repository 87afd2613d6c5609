/*
 * Feeds a sticky-header photo grid from a list of photo groups. Each group is one header, and its
 * photos are the cells under it. Cell positions run through all groups in order, and
 * PhotoInformationAt maps a flat position back to its photo. Header and cell views handed back by
 * the grid are reused when they are of the matching type; otherwise new ones are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using ValroNix.MobileCore.ViewModels.Photos;

using Android.Hardware;
using Java.IO;
using Com.Tonicartos.Widget.Stickygridheaders;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.Droid.AdapterViews.Photos;

namespace ValroNix.Droid.Adapters
{
	public class PhotoGridAdapter : BaseAdapter<GroupedEstimatePhoto>, IStickyGridHeadersBaseAdapter
	{
		List<GroupedEstimatePhoto> _groupedPhotos;
		Context _context;

		public PhotoGridAdapter(List<GroupedEstimatePhoto> groupedPhotos, Context context)
		{
			_groupedPhotos = groupedPhotos;
			_context = context;
		}


		#region implemented abstract members of BaseAdapter 

		public override long GetItemId(int position)
		{
			// The flat position serves as the item id.
			return position;
		}

		/// <summary>
		/// This indexes groups, not the flat cell positions that GetView receives.
		/// </summary>
		public override GroupedEstimatePhoto this[int index]
		{
			get { return _groupedPhotos[index]; }
		}


		public int GetCountForHeader(int headerPosition)
		{
			// These per-header counts add up to Count, which the grid relies on to place each
			// header above its cells.
			return _groupedPhotos[headerPosition].PhotoInformation.Count;
		}

		public Android.Views.View GetHeaderView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			GroupedEstimatePhoto group = _groupedPhotos.ElementAt(position);
			// A recycled header is given the new group, so it shows that group's title.
			if (convertView is EstimatePhotoHeaderView header)
			{
				header.ViewModel = group;
				return header;
			}
			return new EstimatePhotoHeaderView(group, _context, parent);
		}

		public int NumHeaders
		{
			get
			{
				return _groupedPhotos.Count;
			}
		}

		#endregion

		#region implemented abstract members of BaseAdapter

		public override int Count
		{
			get
			{
				// Totals the photos across every group, so groups of 3 and 2 give 5 cells.
				return _groupedPhotos.Sum((gp) => gp.PhotoInformation.Count);
			}
		}

		public PhotoInformation PhotoInformationAt(int position)
		{
			// Walks the groups and keeps a running total of the cells before the current one. With
			// groups of 3 and 2, position 4 fails 4 < 3, so the total becomes 3. It then meets 4 <
			// 5 and returns element 1 of the second group. A position past the end returns null.
			int allCounts = 0;
			PhotoInformation returnPhotoInformation = null;

			foreach (var photoInfo in _groupedPhotos)
			{
				int currentCount = photoInfo.PhotoInformation.Count;
				if (position < currentCount + allCounts)
				{
					returnPhotoInformation = photoInfo.PhotoInformation.ElementAt(position - allCounts);
					break;
				}

				allCounts = allCounts + currentCount;
			}

			return returnPhotoInformation;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			PhotoInformation photo = PhotoInformationAt(position);
			// A recycled cell is given the new photo, so it shows that photo.
			if (convertView is EstimatePhotoView cell)
			{
				cell.ViewModel = photo;
				return cell;
			}
			return new EstimatePhotoView(photo, _context, parent);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the context reference is cleared; the group list is still held.
				_context = null;
			}

			base.Dispose(disposing);
		}
	}
}
