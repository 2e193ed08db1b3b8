// Stand-in for the drive maker's device framework (ArchitectureLayer, DD.SysDev, ParametersManager,
// ATV32ParametersManager), which no registry serves: only the members that this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ArchitectureLayer.Architecture
{
    public interface IArchitectureElement
    {
        Kernel Kernel { get; }
    }

    public class Kernel
    {
        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();
    }

    public class ElementsProvider
    {
        private readonly Dictionary<String, Object> elements = new Dictionary<String, Object>();

        public void AddElement(String id, Object element) => elements[id] = element;

        public T GetElement<T>(String id) => (T)elements[id];
    }
}

namespace ArchitectureLayer.Services
{
    public abstract class FunctionService
    {
        protected readonly Kernel kernel;

        protected FunctionService(String functionModelId, String serviceId, IArchitectureElement serviceOwner)
        {
            kernel = serviceOwner.Kernel;
        }

        protected abstract bool ExecuteFunction();

        public bool Execute() => ExecuteFunction();
    }
}

namespace DD.SysDev.Device
{
    public interface IDeviceBrick : IArchitectureElement
    {
        ParametersManagerPort ParametersManager { get; }
    }

    public class DeviceBrick : IDeviceBrick
    {
        public DeviceBrick(Kernel kernel, ParametersManagerPort parametersManager)
        {
            Kernel = kernel;
            ParametersManager = parametersManager;
        }

        public Kernel Kernel { get; }
        public ParametersManagerPort ParametersManager { get; }
    }
}

namespace DD.SysDev.Architecture
{
    public class ParametersManagerBrick
    {
        public readonly ParametersManagerPort parameterManagerPort;

        public ParametersManagerBrick(ParametersManagerPort port)
        {
            parameterManagerPort = port;
        }
    }
}

namespace ParametersManager.Architecture
{
    /// <summary>A node of a parameter model file: its XML element name is the kind (MDL, DEV, CFG, PRM, ATB, LBL), its id attribute the id.</summary>
    public class ModelElement
    {
        protected readonly XElement node;

        public ModelElement(XElement node)
        {
            this.node = node;
        }

        /// <summary>Finds an element by a path of KIND#id steps joined by '|'; null when it is not in the model.</summary>
        protected XElement Find(String path)
        {
            var found = node;
            foreach (var step in path.Split('|'))
            {
                var kindAndId = step.Split('#', 2);
                found = found?.Elements(kindAndId[0]).FirstOrDefault(e => (String)e.Attribute("id") == kindAndId[1]);
            }
            return found;
        }

        public Object GetElement(String path)
        {
            var found = Find(path);
            switch (found?.Name.LocalName)
            {
                case null: return null;
                case "PRM": return new Parameter(found);
                case "ATB": return new ParameterAttribute(found);
                default: return new ModelElement(found);
            }
        }

        public ModelElement GetConfiguration(String id) => (ModelElement)GetElement("CFG#" + id);

        public IParameter GetParameter(String id) => (IParameter)GetElement("PRM#" + id);
    }

    /// <summary>Holds the parameter model loaded from a file.</summary>
    public class ParametersManagerPort : ModelElement
    {
        public ParametersManagerPort(String modelFile)
            : base(XElement.Load(modelFile))
        {
        }

        public ModelElement GetModel(String id) => (ModelElement)GetElement(id);

        public ParameterAttribute GetAttribute(String path) => (ParameterAttribute)GetElement(path);
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    public interface IParameter
    {
        ParameterAttribute GetAttribute(String id);
    }

    public class Parameter : ModelElement, IParameter
    {
        public Parameter(XElement node)
            : base(node)
        {
        }

        public ParameterAttribute GetAttribute(String id) => (ParameterAttribute)GetElement("ATB#" + id);
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>An attribute's value; an enumerated one answers the label (LBL) of its value.</summary>
    public class ParameterAttribute : ModelElement
    {
        public ParameterAttribute(XElement node)
            : base(node)
        {
        }

        public String AsString()
        {
            var value = node.Attribute("value").Value;
            return Find("LBL#" + value)?.Value ?? value;
        }

        public void ChangeFrom(Object sender, Object value) => node.SetAttributeValue("value", value.ToString());
    }
}

namespace ATV32ParametersManager
{
    public class ATV32ParametersManagerPort : ParametersManagerPort
    {
        public ATV32ParametersManagerPort(String modelFile)
            : base(modelFile)
        {
        }
    }
}
