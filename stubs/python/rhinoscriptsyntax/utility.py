import Rhino

def Prompt(message=None):
    """Writes a message to the command line."""
    Rhino.RhinoApp.Write((message or "") + "\n")
