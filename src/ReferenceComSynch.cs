using System;
using System.IO;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using PEDATASERVERLib;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSPluginBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
	/// <summary>
	/// Holds a spectrum dataset as clipboard and drag data.
	/// </summary>
	public class ReferenceComSynch
	{
		//Constants
		const int		FILE_MAP_READ = 0x0004;
		//Methods
		[DllImport("kernel32.dll", EntryPoint="OpenFileMapping",CharSet=System.Runtime.InteropServices.CharSet.Auto,SetLastError=true)]
		static extern IntPtr OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName);
		[DllImport("Kernel32.dll", EntryPoint = "MapViewOfFile")] 
		static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);
		[DllImport("Kernel32.dll", EntryPoint = "UnmapViewOfFile",CharSet=System.Runtime.InteropServices.CharSet.Auto,SetLastError=true)] 
		static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);
		[DllImport("kernel32.dll", EntryPoint="CloseHandle",CharSet=System.Runtime.InteropServices.CharSet.Auto,SetLastError=true)] 
		static extern bool CloseHandle(uint hHandle);
		
		/// <summary>
		/// Set only by the constructor; nothing in this class reads it.
		/// </summary>
		public DataRow row;
		/// <summary>
		/// Filled by SetSpectrum for a dataset with full save permission; null until then.
		/// </summary>
		DataObject data;
		/// <summary>
		/// Filled by SetSpectrum for a dataset without full save permission; null until then.
		/// </summary>
		DataObject copyrightData;
	
		public ReferenceComSynch(DataRow row)
		{
			this.row = row;
		}
		/// <summary>
		/// Copy the data of the IDSet2C1I into a local format, which can the stored
		/// in Clipboard and DragObject
		/// <param name="spectrum">PEDATASERVERLib.IDSet2C1I</param>
		/// </summary>
		public void SetSpectrum(PEDATASERVERLib.IDSet2C1I spectrum)
		{
			// Every failure is swallowed, so a failed call reports nothing and leaves the fields
			// as they were.
			try
			{
                ArrayList ids = new ArrayList();
				ids.Add(spectrum);
				//Without copyright data
				String buf = PrepareDatasets(ids);
				// An empty string means no record was written, and data then keeps whatever an
				// earlier call stored.
				if(buf != String.Empty)
				{
					MemoryStream ms = new MemoryStream();
					Encoding e = Encoding.Unicode;
					// Encoding.Unicode is UTF-16 little-endian, which the reader decodes with the
					// same encoding; GetUpperBound(0)+1 equals the byte count.
					Byte[] bytes = e.GetBytes(buf.ToCharArray());
					ms.Write(bytes,0,bytes.GetUpperBound(0)+1);
					DataFormats.Format format = DataFormats.GetFormat("IDSet2C1I");
					data = new DataObject();
					// Passing false turns off automatic format conversion, so the stream is found
					// only under this exact format name.
					data.SetData(format.Name, false, ms);
				}
				//With copyright data
				buf = PrepareCopyrightDatasets(ids);
				// For a single dataset at most one of the two strings is non-empty, since the two
				// preparers test opposite conditions on SavePermission.
				if(buf != String.Empty)
				{
					MemoryStream ms = new MemoryStream();
					Encoding e = Encoding.Unicode;
					Byte[] bytes = e.GetBytes(buf.ToCharArray());
					ms.Write(bytes,0,bytes.GetUpperBound(0)+1);
					DataFormats.Format format = DataFormats.GetFormat("IDSet2C1I.Copyright");
					copyrightData = new DataObject();
					copyrightData.SetData(format.Name, false, ms);
				}
			}
			catch(Exception)
			{}
		}
		public NamedIDSet2C1I GetNamedIDSet()
		{
			NamedIDSet2C1I ret = new NamedIDSet2C1I();
			ArrayList charts = GetIDSet2C1Is();
			if(charts != null && charts.Count > 0)
				ret = (NamedIDSet2C1I)charts[0];
			return ret;
		}
		#region Private Methods
		/// <summary>
		/// Writes one record "filename\nalias|" per dataset whose SavePermission is dspGiven, and
		/// ends with '\0' if any record was written. For example, file "a.sp" with alias "X" gives
		/// "a.sp\nX|\0", and no matching dataset gives an empty string.
		/// </summary>
		private String PrepareDatasets(ArrayList datasets) 
		{
			StringBuilder ret = new StringBuilder();
			for(int i=0; i < datasets.Count; i++)
			{
				if(((IDSet2C1I)datasets[i]).SavePermission==SavePermit.dspGiven)
				{
					try
					{
						// A dataset that lacks the interface throws on this cast, and the catch
						// moves on to the next dataset.
						ISpectrum16Support s16Support = (ISpectrum16Support) datasets[i];
						if(s16Support != null)
						{
							String filename = null; //fully qualified file name
                            // The dataset chooses the file and returns its full name through the
                            // ref argument.
                            s16Support.SaveForSpectrum16(ref filename);
                            String alias = ((IDSet2C1I)datasets[i]).Alias; //alias or copyright
							ret.Append(filename);
							ret.Append('\n');
							ret.Append(alias); //Alias/Copyright
							ret.Append('|');
						}
					}
					catch(Exception)
					{}
				}
			}
			if(ret.ToString().Length>0)
				ret.Append('\0'); //Element zero
			return ret.ToString();
		}
		/// <summary>
		/// Works like PrepareDatasets, but for datasets whose SavePermission is not dspGiven. Each
		/// record also gets '\r' and the permission's ToString text before the '|'.
		/// </summary>
		private String PrepareCopyrightDatasets(ArrayList datasets) 
		{
			StringBuilder ret = new StringBuilder();
			for(int i=0; i < datasets.Count; i++)
			{
				if(((IDSet2C1I)datasets[i]).SavePermission!=SavePermit.dspGiven)
				{
					try
					{
                        ISpectrum16Support s16Support = (ISpectrum16Support)datasets[i];
						if(s16Support != null)
						{
							String filename = null; //fully qualified file name
                            s16Support.SaveForSpectrum16(ref filename);
							String alias = ((IDSet2C1I)datasets[i]).Alias; //alias or copyright
							ret.Append(filename);
							ret.Append('\n');
							ret.Append(alias); //Alias/Copyright
							ret.Append('\r');
							ret.Append(((IDSet2C1I)datasets[i]).SavePermission.ToString());
							ret.Append('|');
						}
					}
					catch(Exception)
					{}
				}
			}
			if(ret.ToString().Length>0)
				ret.Append('\0'); //Element zero
			return ret.ToString();
		}
		private ArrayList GetIDSet2C1Is()
		{
			ArrayList charts = new ArrayList();
			if(data !=null && data.GetDataPresent("IDSet2C1I", false))
			{
				MemoryStream ms = new MemoryStream();
				try
				{
					ms = (MemoryStream) data.GetData("IDSet2C1I");
					Encoding e = Encoding.Unicode;
					String text = new string(e.GetChars(ms.ToArray()));
					char[] cdel = {'|'};
					// The trailing '\0' becomes its own last element after the split.
					String[] splits = text.Split(cdel, StringSplitOptions.RemoveEmptyEntries);
					// k stops before the upper bound, so the last element is never parsed. For
					// "a.sp\nX|\0" the split yields two elements with upper bound 1, and only
					// element 0 is read.
					for(int i=splits.GetUpperBound(0),k=0; k < i; k++)
					{
						try
						{
							char[] delimiter = {'\n'}; 
							// Empty parts are kept. Part 1 names the mapping and part 2 gives its
							// byte length, and a record with too few parts throws into the catch.
							String[] filesplits = splits[k].Split(delimiter, StringSplitOptions.None);
							// The mapping name is "MMF_" + part 1 + "DATASET"; for example, part
							// "X" gives "MMF_XDATASET".
							StringBuilder mmfName = new StringBuilder("MMF_");
							mmfName.Append(filesplits[1]);
							mmfName.Append("DATASET");
							uint filelength = uint.Parse(filesplits[2]);
							// A null result, when the mapping cannot be opened, makes dset.Alias
							// throw on the next line, which skips the record.
							IDSet2C1I dset = GetDSet2C1I(mmfName.ToString(), filelength);
							NamedIDSet2C1I newIDSet = new NamedIDSet2C1I(Dralaren.GarmeNex.Support.IDSet2C1Iex.GUID(dset),dset.Alias, dset);
                            // Every rebuilt curve is marked Vis_TR.
                            newIDSet.Selected = CurveSelected.Vis_TR;
							charts.Add(newIDSet);
						}
						catch(Exception)
						{}
					}
				}
				catch(Exception)
				{}
			}
			if(copyrightData !=null && copyrightData.GetDataPresent("IDSet2C1I.Copyright", false))
			{
				MemoryStream ms = new MemoryStream();
				try
				{
					ms = (MemoryStream) copyrightData.GetData("IDSet2C1I.Copyright");
					Encoding e = Encoding.Unicode;
					String text = new string(e.GetChars(ms.ToArray()));
					char[] cdel = {'|'};
					String[] splits = text.Split(cdel, StringSplitOptions.RemoveEmptyEntries);
					for(int i=splits.GetUpperBound(0),k=0; k < i; k++)
					{
						try
						{
							char[] delimiter = {'\n'}; 
							String[] filesplits = splits[k].Split(delimiter, StringSplitOptions.None);
							StringBuilder mmfName = new StringBuilder("MMF_");
							mmfName.Append(filesplits[1]);
							mmfName.Append("DATASET");
							uint filelength = uint.Parse(filesplits[2]);
							IDSet2C1I dset = GetDSet2C1I(mmfName.ToString(), filelength);
							char[] delimiter2 = {'\r'}; 
							// The second '\r' piece of part 3 is matched against the permission
							// names. Text that matches none leaves the permission the loaded
							// dataset already had.
							String[] permitsplits = filesplits[3].Split(delimiter2, StringSplitOptions.None);
							const string cCopyOnly  = "CopyOnly";
							const string cDenied    = "Denied";
							const string cGiven     = "Given";
							switch(permitsplits[1])
							{
								case cCopyOnly:
									dset.SavePermission = SavePermit.dspCopyOnly;
									break;
								case cDenied:
									dset.SavePermission = SavePermit.dspDenied;
									break;
								case cGiven:
									dset.SavePermission = SavePermit.dspGiven;
									break;
							}
							NamedIDSet2C1I newIDSet = new NamedIDSet2C1I(Dralaren.GarmeNex.Support.IDSet2C1Iex.GUID(dset),dset.Alias, dset);
                            newIDSet.Selected = CurveSelected.Vis_TR;
							charts.Add(newIDSet);
						}
						catch(Exception)
						{}
					}
				}
				catch(Exception)
				{}
			}
			return charts;
		}
		/// <summary>
		/// Opens an existing named mapping read-only, maps filelength bytes from offset zero and
		/// loads a new DSet2C1IClass from that memory. Returns null if the mapping or the view
		/// cannot be opened.
		/// </summary>
		private static IDSet2C1I GetDSet2C1I(String fileName, uint filelength)
		{
			IDSet2C1I dset2c1i = null;
			IntPtr hMap = OpenFileMapping(FILE_MAP_READ, false, fileName);
			if (hMap != IntPtr.Zero)
			{
				IntPtr viewPtr = MapViewOfFile(hMap, FILE_MAP_READ, 0, 0, filelength);
				if (viewPtr != IntPtr.Zero)
				{
					DSet2C1IClass dset2c1 = new DSet2C1IClass();
                    // A failed cast throws out of this method, and the caller's catch drops the
                    // record.
                    ISpectrum16Support s16Support = (ISpectrum16Support)dset2c1;
                    if (s16Support != null)
					{
						IntPtr intPtr = (System.IntPtr) (0);
						// Once Target is set to viewPtr, AddrOfPinnedObject gives the address of
						// the pinned boxed IntPtr holding viewPtr. That address, cast to int, is
						// what the load call receives.
						System.Runtime.InteropServices.GCHandle nReservedGch = 
							System.Runtime.InteropServices.GCHandle.Alloc(intPtr, 
							System.Runtime.InteropServices.GCHandleType.Pinned);
						nReservedGch.Target = viewPtr;
						IntPtr pinnedPtr = nReservedGch.AddrOfPinnedObject();
						s16Support.LoadFromSpectrum16Memory (filelength, (int) pinnedPtr);
						s16Support.SaveForSpectrum16Completed();
						dset2c1i = (IDSet2C1I) dset2c1;
						nReservedGch.Free();
					}
					// The view is unmapped and the mapping handle closed as soon as loading
					// returns, so this method holds the mapping only for the duration of the call.
					UnmapViewOfFile(viewPtr);
				}
				CloseHandle((uint)hMap);
			}
			return dset2c1i;
		}
		#endregion
	}
}
