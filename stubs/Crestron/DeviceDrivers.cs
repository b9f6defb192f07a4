// Stand-in for Crestron's driver framework (namespaces Crestron.DeviceDrivers.*): the entity base
// that the driver host drives, its attributes, values and configuration controllers, and an empty
// media-service database. Not Crestron's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>One value passed between the host and an entity.</summary>
    public struct DriverEntityValue
    {
        private readonly object value;

        public DriverEntityValue(object value)
        {
            this.value = value;
        }

        public T GetValue<T>()
        {
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToString()
        {
            IDictionary entries = value as IDictionary;
            if (entries == null)
            {
                return Convert.ToString(value);
            }
            return "{" + string.Join(", ", entries.Keys.Cast<object>()) + "}";
        }
    }
}

namespace Crestron.DeviceDrivers.SDK.EntityModel.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public sealed class EntityDataTypeAttribute : Attribute
    {
        public string Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EntityPropertyAttribute : Attribute
    {
        public string Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EntityCommandAttribute : Attribute
    {
        public string Id { get; set; }
    }
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

    /// <summary>
    /// An entity whose commands are its [EntityCommand] methods: the host runs one by its Id, and
    /// hears of property changes through PropertyChanged.
    /// </summary>
    public abstract class ReflectedAttributeDriverEntity : IDisposable
    {
        protected ReflectedAttributeDriverEntity(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public event Action<string, DriverEntityValue> PropertyChanged;

        /// <summary>
        /// Runs the command with this Id. A text argument is parsed for an enum parameter; false
        /// when no command has the Id.
        /// </summary>
        public bool RunCommand(string commandId, object argument)
        {
            MethodInfo method = GetType().GetMethods().FirstOrDefault(m =>
                m.GetCustomAttribute<EntityCommandAttribute>() != null && m.GetCustomAttribute<EntityCommandAttribute>().Id == commandId);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = new object[parameters.Length];
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                arguments[0] = type.IsEnum && argument is string ? Enum.Parse(type, (string)argument, true)
                    : argument == null && type.IsValueType ? Activator.CreateInstance(type) : argument;
            }
            method.Invoke(this, arguments);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyId, DriverEntityValue value)
        {
            Action<string, DriverEntityValue> handler = PropertyChanged;
            if (handler != null)
            {
                handler(propertyId, value);
            }
        }

        protected DriverEntityValue CreateValueForEntries<T>(IDictionary<string, T> entries)
        {
            return new DriverEntityValue(entries == null ? null : new Dictionary<string, T>(entries));
        }

        protected DriverEntityValue CreateValueForObject(object value)
        {
            return new DriverEntityValue(value);
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}

namespace Crestron.DeviceDrivers.SDK
{
    public sealed class DriverControllerCreationArgs
    {
        public DriverControllerCreationArgs(string driverDataDirectoryPath)
        {
            DriverDataDirectoryPath = driverDataDirectoryPath;
        }

        public string DriverDataDirectoryPath { get; private set; }
    }

    /// <summary>The driver package's resources; the stand-in host has none to hand over.</summary>
    public sealed class DriverImplementationResources
    {
    }

    /// <summary>What a configuration step refused; the stand-in host only tells it from none.</summary>
    public sealed class ConfigurationItemErrors
    {
    }

    /// <summary>What a configuration controller is made from; the stand-in's controllers need nothing of it.</summary>
    public sealed class DataDrivenConfigurationControllerArgs
    {
        public static DataDrivenConfigurationControllerArgs FromResources(DriverControllerCreationArgs creationArgs,
            DriverImplementationResources resources, string entityId)
        {
            return new DataDrivenConfigurationControllerArgs();
        }
    }

    /// <summary>Takes the configuration values that the host applies, step by step.</summary>
    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction
        {
            SyncRuntimeWithStorage,
            ApplyToRuntime
        }

        public abstract ConfigurationItemErrors ApplyConfiguration(ApplyConfigurationAction action, string stepId,
            IDictionary<string, DriverEntityValue?> values);
    }

    /// <summary>Hands the values that the host applies to the driver's delegate.</summary>
    public sealed class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        private readonly Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply;

        public DelegateDataDrivenConfigurationController(DataDrivenConfigurationControllerArgs args,
            Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply,
            Delegate validate, Delegate stored)
        {
            this.apply = apply;
        }

        public override ConfigurationItemErrors ApplyConfiguration(ApplyConfigurationAction action, string stepId,
            IDictionary<string, DriverEntityValue?> values)
        {
            return apply(action, stepId, values);
        }
    }
}

namespace Crestron.DeviceDrivers.SDK.Util.MediaServiceDatabase
{
    public sealed class MediaServiceMatch
    {
        public string FriendlyName { get; set; }

        public bool HasIcon { get; set; }

        public string IconUri { get; set; }
    }

    /// <summary>The processor's media-service database: a plain stand-in that holds no services.</summary>
    public sealed class MediaServiceDatabase
    {
        public static readonly MediaServiceDatabase Instance = new MediaServiceDatabase();

        public bool TryMatch(string name, string bundleId, ref MediaServiceMatch match)
        {
            match = null;
            return false;
        }
    }
}
