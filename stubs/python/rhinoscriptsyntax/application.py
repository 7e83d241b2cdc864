import Rhino

def Command(commandString, echo=True):
    """Runs a command as if typed at the command line. Returns True if it succeeded."""
    return Rhino.RhinoApp.RunScript(commandString, echo)
