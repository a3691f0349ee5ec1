using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using au.gov.aldetix.auth.Shared;
using CommonUtil = au.gov.aldetix.auth.Shared.CommonUtil;

namespace au.gov.aldetix.auth.KeyStore
{
	/// <summary>
	/// Reads and writes the store through a transporter and a formatter that are each picked by
	/// type name in the configuration, and serialises those calls on one lock.
	/// </summary>
	internal class TorlaNoSerializer
	{
		private readonly ISerializableStoreExt _store;
		private readonly object _syncRoot = new object();
		private TorlaNoSerializerFormatter _formatter;
		private TorlaNoSerializerTransporter _transporter;

		public TorlaNoSerializer(ISerializableStoreExt store)
		{
			_store = store;
		}

		/// <summary>
		/// Built on first use, so a bad type name surfaces on the first read or write rather than
		/// in the constructor.
		/// </summary>
		private TorlaNoSerializerTransporter Transporter
		{
			get
			{
				if (_transporter == null)
				{
					// Falls back to the file transporter type when the configured name gives
					// nothing; a name that cannot be resolved throws a ConfigurationException.
					Type transporterType = CommonUtil.GetClassObject(
						_store.Config.Current.AldetixSerializer.Transporter.ntype, 
						typeof(TorlaNoSerializerTransporterFile).FullName, 
						Assembly.GetExecutingAssembly().FullName
						);
					if (transporterType == null)
					{
						throw new ConfigurationException(
							string.Format(CultureInfo.CurrentCulture, "AldetixSerializer.Transporter.ntype value of '{0}' cannot be resolved to a known type,assembly. ", _store.Config.Current.AldetixSerializer.Transporter.ntype)
							);
					}
					// The chosen type needs a constructor taking the store, and "as" leaves null
					// if it is not a TorlaNoSerializerTransporter.
					_transporter = Activator.CreateInstance(transporterType,
					                                        new object[] {_store}) as TorlaNoSerializerTransporter;
				}
				return _transporter;
			}
		}

		private TorlaNoSerializerFormatter Formatter
		{
			get
			{
				if (_formatter == null)
				{
					// Falls back to the XML formatter type in the same way, with the same
					// constructor rule.
					Type formatterType = CommonUtil.GetClassObject(
						_store.Config.Current.AldetixSerializer.Formatter.ntype,
						typeof(TorlaNoSerializerFormatterXml).FullName,
						Assembly.GetExecutingAssembly().FullName
						);
					if (formatterType == null)
					{
						throw new ConfigurationException(
							string.Format(CultureInfo.CurrentCulture, "AldetixSerializer.Formatter.ntype value of '{0}' cannot be resolved to a known type,assembly. ", _store.Config.Current.AldetixSerializer.Formatter.ntype)
							);
					}
					_formatter = Activator.CreateInstance(formatterType, new object[] { _store }) as TorlaNoSerializerFormatter;
				}
				return _formatter;
			}
		}
		/// <summary>
		/// The in-process lock is taken before the transporter lock, and LockOff runs in the
		/// finally block, so a failed read still releases the transporter lock.
		/// </summary>
		public void ReadStore(bool firstTime)
		{
			lock (_syncRoot)
			{
				if (!Transporter.LockOn())
				{
					throw new KeyStoreLockException();
				}
				try
				{
					// Writing back happens while the transporter lock is still held, so no other
					// holder of that lock can write between this read and its write.
					if (Read(firstTime))
					{
						Write(false);
					}
				}
				finally
				{
					Transporter.LockOff();
				}
			}
		}

		public void WriteStore(bool current)
		{
			lock (_syncRoot)
			{
				if (!Transporter.LockOn())
				{
					throw new KeyStoreLockException();
				}
				try
				{
					Write(current);
				}
				finally
				{
					Transporter.LockOff();
				}
			}
		}

		/// <summary>
		/// Loads the KeyStore from its source, clearing the KeyStore first.
		/// </summary>
		/// <returns>whether the KeyStore has to be written back</returns>
		private bool Read(bool firstTime)
		{
			// Reset the Store
			_store.Clear();

			// keystore creation mode and shouldn't exist, exit the function
			if (firstTime && _store.Config.IsCreatingKeyStore)
			{
				// The store has already been cleared, so a store in creation mode starts empty on
				// its first read and nothing is written back.
				return false;
			}

			// Read from source
			byte[] buffer = Transporter.ReadStore();
			if (buffer == null)
			{
				// A null buffer leaves the store empty and writes nothing.
				return false;
			}

			// Result:
			// true - update the KeyStore
			// false - do not update
			return Formatter.ReadStore(buffer);
		}
		/// <summary>
		/// The main store is written before the backup, so a failure on the main write leaves the
		/// backup as it was.
		/// </summary>
		private void Write(bool current)
		{
			// Get serializable data (usually a list of serializable entries)
			Dictionary<string, AldetixCredentialImpl>.ValueCollection dataList = _store.SaveCredentials(current);

			// Transform it
			byte[] buffer = Formatter.WriteStore(dataList);

			// Write to the main KeyStore
			Transporter.WriteStore(buffer);

			// Backup the KeyStore
			Transporter.WriteBackupStore(buffer);
		}
	}
}
