using System;
using System.Collections.Generic;
using System.Drawing;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim
{
    /// <summary>The colour, line weight and visibility a user gave an AnAqSim layer in the Layer Manager, applied again when a plot makes the layer anew.</summary>
    public class LayerProperties
    {
        public static List<LayerProperties> LayerProps = new List<LayerProperties>();
        readonly string name;
        readonly Color color;
        readonly VdConstLineWeight weight;
        readonly bool on;

        public LayerProperties(string name, vdColor penColor, VdConstLineWeight lineWeight, bool on)
        {
            this.name = name;
            color = penColor.SystemColor;
            weight = lineWeight;
            this.on = on;
        }

        /// <summary>Gives the layer the saved properties of the layer of its name, if any.</summary>
        public static void CheckAndSetLayerProperties(vdLayer layer)
        {
            LayerProperties p = LayerProps.FindLast(x => string.Equals(x.name, layer.Name, StringComparison.OrdinalIgnoreCase));
            if (p == null) return;
            layer.PenColor.SystemColor = p.color;
            layer.LineWeight = p.weight;
            layer.On = p.on;
        }
    }
}
